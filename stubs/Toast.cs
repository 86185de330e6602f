// Stand-in for Android's toast, which prints its text instead of showing it.
using UnityEngine;

namespace android.widget;

/// <summary>
/// A short message on screen.
/// </summary>
public class Toast
{
    public static readonly int LENGTH_SHORT = 0;
    string text;

    public static Toast makeText(com.unity3d.player.UnityPlayerActivity context, string text, int duration)
    {
        return new Toast { text = text };
    }

    public void show() => Engine.Print("Toast: " + text);
}
