/*
 * Sets a UIWidget's color from a bound bool or int value: true or 0 picks m_Color1, false or 1
 * picks m_Color2, and 2 picks m_Color3. Awake caches the widget on the same object, and both
 * ApplyNewValue overloads use it.
 */
using System;
using UnityEngine;
using Parse;

[Serializable]
public class JALVANEX_NGUIMultiColorBinding : JALVANEX_NGUIMultiBinding
{
    private UIWidget _widget;
    public Color m_Color1 = Color.white;
    public Color m_Color2 = Color.white;
    public Color m_Color3 = Color.white;

    public override void Awake()
    {
        base.Awake();

        _widget = this.GetComponent<UIWidget>();
    }
    public override void Start()
    {
        base.Start();
    }

    protected override void ApplyNewValue(bool newValue)
    {
        base.ApplyNewValue(newValue);
        if (newValue == true)
            _widget.color = m_Color1;
        else
            _widget.color = m_Color2;
    }
    protected override void ApplyNewValue(int newValueRef)
    {
        base.ApplyNewValue(newValueRef);
        // Any value other than 0, 1 or 2 leaves the current color unchanged.
        if(newValueRef == 0)
            _widget.color = m_Color1;
        else if(newValueRef == 1)
            _widget.color = m_Color2;
        else if(newValueRef == 2)
            _widget.color = m_Color3;
    }
}
