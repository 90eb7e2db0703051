// Stand-in for the NGUI widgets (UIWidget, UILabel, UISprite, UIToggle, UIInput, NGUITools): only the members this project calls.
using UnityEngine;

/// <summary>
/// Widgets only store their values and print each change through Engine.Print; nothing is drawn.
/// </summary>
public class UIWidget : MonoBehaviour
{
    private int width;
    private int height;

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }
}

public class UILabel : UIWidget
{
    private string textValue = "";

    public string text
    {
        get { return textValue; }
        set
        {
            string newText = value ?? "";
            if (newText == textValue)
            {
                return;
            }
            textValue = newText;
            Engine.Print("label " + Path + " = " + newText);
        }
    }
}

public class UISprite : UIWidget
{
    private string spriteValue;

    public string spriteName
    {
        get { return spriteValue; }
        set
        {
            if (value == spriteValue)
            {
                return;
            }
            spriteValue = value;
            Engine.Print("sprite " + Path + " = " + value);
        }
    }
}

public class UIToggle : MonoBehaviour
{
    private bool isChecked;

    public bool value
    {
        get { return isChecked; }
        set
        {
            if (value == isChecked)
            {
                return;
            }
            isChecked = value;
            Engine.Print("toggle " + Path + " = " + value);
        }
    }
}

public class UIInput : MonoBehaviour
{
    public UILabel label
    {
        get { return GetComponent<UILabel>(); }
    }
}

public static class NGUITools
{
    private static float soundVolumeValue = 1f;

    public static float soundVolume
    {
        get { return soundVolumeValue; }
        set { soundVolumeValue = value; }
    }

    /// <summary>
    /// Ignores volume, pitch and soundVolume and only prints the clip name, where NGUI plays the
    /// clip.
    /// </summary>
    public static void PlaySound(AudioClip clip, float volume, float pitch)
    {
        Engine.Print("sound " + (clip == null ? "none" : clip.name));
    }
}
