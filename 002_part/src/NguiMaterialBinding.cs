/*
 * Binds a Material property found on the data context to the material of the UITexture on the same
 * object, and reapplies it whenever the property changes.
 */
using UnityEngine;
using EZData;

[AddComponentMenu("NGUI/NData/Material Binding")]
[System.Serializable]
public class NguiMaterialBinding : NguiBinding
{
    Property<Material> _material;
    UITexture _uiTexture;
    
    public override void Awake()
    {
        base.Awake();

        _uiTexture = gameObject.GetComponent<UITexture>();
    }
    
    public override void Unbind()
    {
        if (_material != null)
        {
            _material.OnChange -= OnChange;
            _material = null;
        }
    }

    public override void UpdateBinding()
    {
        // Unbinding first stops repeated calls from subscribing OnChange twice; if no context is
        // found, the binding stays empty.
        Unbind();

        var context = GetContext(Path);
        if(context == null)
        {
            Debug.LogWarning("NguiTexture.UpdateBinding - context is null");
            return;
        }
        _material = context.FindProperty<Material>(Path, this);
        if (_material != null)
        {
            _material.OnChange += OnChange;
        }
        OnChange();
    }

    public void OnChange()
    {
        // Does nothing when the object has no UITexture or the path resolved to no property.
        if (_uiTexture != null && _material != null)
        {
            _uiTexture.material = _material.GetValue();
        }
    }
}
