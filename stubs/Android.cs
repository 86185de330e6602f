// Stand-in for the phone's Java side: Unity's player class and the game's activity with the ad SDK's
// methods. No ad service runs: each ad call is printed with its values and nothing answers by itself.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace com.unity3d.player;

/// <summary>
/// Unity's player on the Java side: the current activity, and the way back into the scripts.
/// </summary>
public class UnityPlayer
{
    public static readonly UnityPlayerActivity currentActivity = new UnityPlayerActivity();

    // The ad SDK answers through this: the object is found by name and sent the message.
    public static void UnitySendMessage(string gameObject, string methodName, string message)
    {
        GameObject.Find(gameObject)?.SendMessage(methodName, message);
    }
}

/// <summary>
/// The game's activity with the ad SDK's calls, each printed with its values.
/// </summary>
public class UnityPlayerActivity
{
    public void initBanner(string adId, string openId, int param, int limit) => Print($"{adId}, {openId}, {param}, {limit}");
    public void initInterstitialAd(string adId, string openId, int param, int limit) => Print($"{adId}, {openId}, {param}, {limit}");
    public void initFullVideo(string adId, string openId, int param, int limit) => Print($"{adId}, {openId}, {param}, {limit}");
    public void initRewardVideo(string adId, string openId, int param, int limit) => Print($"{adId}, {openId}, {param}, {limit}");
    public void login() => Print("");
    public void showBanner(int param) => Print(param);
    public void closeBanner(int param) => Print(param);
    public void showNativeBanner(int param) => Print(param);
    public void closeNativeBanner(int param) => Print(param);
    public void showInterstitialAd(int param) => Print(param);
    public void showFullVideo(int param) => Print(param);
    public void showRewardVideo(int param) => Print(param);
    public void showNativeInterstitialAd(int param) => Print(param);
    public void showSplashAd() => Print("");
    public void onQuitGame() => Print("");

    public void runOnUiThread(AndroidJavaRunnable runnable) => runnable();

    static void Print(object values, [CallerMemberName] string method = "")
    {
        Engine.Print($"activity.{method}({values})");
    }
}
