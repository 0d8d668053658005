// Stand-in for NGUI: widgets, buttons, inputs and the root as the game's scripts use them. There is
// no drawing; a widget keeps its depth, size, alpha and sprite for the host to read.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int depth;
    public int width;
    public int height;
    public float alpha = 1;

    /// <summary>Applies a changed size; with nothing drawn, there is nothing to apply.</summary>
    public void Update()
    {
    }

    public void MakePixelPerfect()
    {
    }
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
}

public class UITexture : UIWidget
{
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISpriteData
{
    public string name;
}

public class UIAtlas
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
}

public class UIRoot : MonoBehaviour
{
    public int minimumHeight;
    public int maximumHeight;
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    public string value
    {
        get { return label.text; }
        set { label.text = value; }
    }

    public void Submit()
    {
        EventDelegate.Execute(onSubmit);
    }
}

/// <summary>Gets OnPress and OnClick from UICamera; enabled while its collider is.</summary>
public class UIButton : MonoBehaviour
{
    public Action<bool> onPress;
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public SoundEffectsTypes pressSound;

    public bool isEnabled
    {
        get { return GetComponent<Collider>().enabled; }
        set { GetComponent<Collider>().enabled = value; }
    }

    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            SoundEffectsController.Instance.PlayEffect(pressSound);
        }
        if (onPress != null)
        {
            onPress(isPressed);
        }
    }

    void OnClick()
    {
        EventDelegate.Execute(onClick);
    }
}

public class UIImageButton : UIButton
{
}

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback callback;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public void Execute()
    {
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>Runs each delegate of the list as it stood when called; a delegate may remove itself.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate del in list.ToArray())
        {
            if (del != null)
            {
                del.Execute();
            }
        }
    }
}

public static class NGUITools
{
    public static bool GetActive(this GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }
}
