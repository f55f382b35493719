/*
 * Shows a sprite chosen by a bound bool or int value on a UISprite on the same object. The value
 * selects an entry from SpritePaths, and that entry is put into the localized format string.
 * Pixel-perfect resizing is then applied if makePixelPerfect is set. Awake caches the sprite, and
 * if it is missing, OnChangeSprite does nothing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Parse;

[Serializable]
public class JALVANEX_NGUIMultiSpriteBinding : JALVANEX_NGUIMultiBinding
{
    public List<string> SpritePaths;

    private UISprite _UiSpriteReceiver;
    public string format = "{0}";
    public bool makePixelPerfect = true;




    public override void Awake()
    {
        base.Awake();

        _UiSpriteReceiver = gameObject.GetComponent<UISprite>();
    }
    public override void Start()
    {
        base.Start();
    }

    public void OnChangeSprite(int pathNum)
    {
        string path = string.Empty;

        // An index at or past SpritePaths.Count leaves path empty instead of throwing.
        if(SpritePaths.Count > pathNum)
            path = SpritePaths[pathNum];

        if (_UiSpriteReceiver != null)
        {
            _UiSpriteReceiver.spriteName = MakeSpriteName(path);

            if (makePixelPerfect)
            {
                _UiSpriteReceiver.MakePixelPerfect();
            }
        }
    }
    
    protected virtual string MakeSpriteName(string value)
    {
        // The format is localized first, then the path replaces {0}; a localized format "icon_{0}"
        // with path "gold" gives "icon_gold".
        return string.Format(NguiUtils.LocalizeFormat(format), value);
    }
    protected override void ApplyNewValue(bool newValue)
    {
        base.ApplyNewValue(newValue);
        // true selects SpritePaths entry 0 and false selects entry 1.
        if (newValue == true)
            OnChangeSprite(0);
        else
            OnChangeSprite(1);
    }
    protected override void ApplyNewValue(int newValueRef)
    {
        base.ApplyNewValue(newValueRef);

        // Values other than 0, 1 or 2 leave the sprite unchanged.
        if (newValueRef == 0)
            OnChangeSprite(0);
        else if (newValueRef == 1)
            OnChangeSprite(1);
        else if (newValueRef == 2)
            OnChangeSprite(2);
    }
}
