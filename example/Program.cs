using System;
using System.Globalization;
using com.unity3d.player;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays Unity's part: builds each level's scene, runs the frame loop at a fixed step and plays the
/// events on standard input, "seconds event [values]" a line, when the clock reaches them.
/// </summary>
public static class Program
{
    const float Step = 0.1f;
    static string[] inspector;
    static int builtScene = -1;
    static float clock;

    // The arguments are the two fields set in Unity's Inspector: the store symbol and the cooldown.
    public static void Main(string[] args)
    {
        inspector = args;
        Engine.Reset();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            while (parts.Length > 1 && clock < float.Parse(parts[0], CultureInfo.InvariantCulture) - Step / 2 && !Engine.QuitRequested)
            {
                Frame();
            }
            if (parts.Length < 2 || Engine.QuitRequested)
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            switch (parts[1])
            {
                case "escape":
                    Frame(KeyCode.Escape);
                    break;
                case "request":
                    SDKManager.GetInstance().AdShowRequest_Unity(int.Parse(parts[2]), int.Parse(parts[3]));
                    break;
                case "state":
                    SDKManager.GetInstance().videoState = parts.Length > 2 ? parts[2] : "";
                    break;
                case var callback when callback.StartsWith("onAd"):
                    UnityPlayer.UnitySendMessage("SDKManager", callback, parts[2]);
                    break;
            }
        }
    }

    // Each newly active scene is filled as the game's levels are, so the next level's copy of
    // SDKManager meets the duplicate check.
    static void Frame(params KeyCode[] keysDown)
    {
        if (SceneManager.GetActiveScene().buildIndex != builtScene)
        {
            builtScene = SceneManager.GetActiveScene().buildIndex;
            var manager = new GameObject("SDKManager").AddComponent<SDKManager>();
            manager.symbol = inspector[0];
            manager.backButtonCooldown = float.Parse(inspector[1], CultureInfo.InvariantCulture);
            new GameObject("InGameUi").AddComponent<UiManager>();
        }
        Engine.Frame(Step, keysDown);
        clock += Step;
    }
}
