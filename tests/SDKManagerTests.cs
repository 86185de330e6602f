using System.Linq;
using com.unity3d.player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The stand-in's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// SDKManager's jobs, run through the stand-in's frame loop as Unity runs the script.
/// </summary>
public class SDKManagerTests
{
    const float Step = 0.1f;

    static SDKManager Spawn(string symbol, float cooldown = 0)
    {
        var manager = new GameObject("Manager").AddComponent<SDKManager>();
        // AddComponent has already called Awake, so the symbol and cooldown are only visible from
        // Start onward.
        manager.symbol = symbol;
        manager.backButtonCooldown = cooldown;
        return manager;
    }

    // After the first frame, Start has taken the activity.
    static SDKManager Level()
    {
        var manager = Spawn("魅族");
        new GameObject("InGameUi").AddComponent<UiManager>();
        Run(Step);
        return manager;
    }

    // The keys are down in the first frame only.
    static void Run(float seconds, params KeyCode[] keys)
    {
        Engine.Frame(Step, keys);
        // The half-step margin absorbs float drift. For Run(1.4f), the first frame plus the loop
        // over time 0.1 through 1.3 gives 14 frames, which is 1.4 seconds.
        for (var time = Step; time < seconds - Step / 2; time += Step)
        {
            Engine.Frame(Step);
        }
    }

    /// <summary>
    /// Every callback carries 3001, and the expected log lines end with that value.
    /// </summary>
    static void Send(string callback) => UnityPlayer.UnitySendMessage("SDKManager", callback, "3001");

    /// <summary>
    /// Counts only shows with 201, the banner value that initBanner receives in the init test.
    /// </summary>
    static int Banners() => Engine.Log.Count(line => line == "activity.showBanner(201)");

    [Fact]
    public void SecondManagerIsDestroyedAndTheFirstStays()
    {
        Engine.Reset();
        var first = Spawn("魅族");
        var second = Spawn("魅族");
        // This uses Object's bool operator, so it passes only if the duplicate was destroyed, not
        // merely left unused.
        Assert.False(second);
        Assert.True(first);
        Assert.Same(first.gameObject, GameObject.Find("SDKManager"));
        Assert.Same(first, SDKManager.GetInstance());
        // With none in the scene, a call makes one there.
        Engine.Reset();
        Assert.Same(SDKManager.GetInstance(), GameObject.Find("SDKManager").GetComponent<SDKManager>());
    }

    [Fact]
    public void StartInitialisesTheFourPlacementsThenLogsIn()
    {
        Engine.Reset();
        Spawn("爱奇艺");
        Run(Step);
        Assert.Equal(new[]
        {
            "activity.initBanner(12435, 12435, 201, -1)",
            "activity.initInterstitialAd(12434, 12434, 1001, -1)",
            "activity.initFullVideo(12433, 12433, 2001, -1)",
            "activity.initRewardVideo(jili, jili, 3001, -1)",
            "activity.login()",
        }, Engine.Log);
    }

    [Theory]
    [InlineData("糖果", 2)]
    [InlineData("咪咕", 1)]
    public void BannerShowsAfterOneAndAHalfSecondsThenEveryThirtyUnlessOnce(string symbol, int bannersBy32Seconds)
    {
        Engine.Reset();
        Spawn(symbol);
        // After 1.4 s no banner has shown; 0.2 s more reaches 1.6 s, past 1.5. The next 30 s reach
        // 31.6 s, which covers a repeat at 31.5 s only if the banner repeats.
        Run(1.4f);
        Assert.Equal(0, Banners());
        Run(0.2f);
        Assert.Equal(1, Banners());
        Run(30f);
        Assert.Equal(bannersBy32Seconds, Banners());
    }

    [Theory]
    [InlineData("OPPO", RuntimePlatform.Android)]
    [InlineData("糖果", RuntimePlatform.WindowsEditor)]
    public void NothingStartsForAStoreWithoutPlacementsOrOffAndroid(string symbol, RuntimePlatform platform)
    {
        Engine.Reset(platform);
        Spawn(symbol);
        Run(2f);
        // An empty log means no init, login or banner call was printed at all.
        Assert.Empty(Engine.Log);
    }

    [Fact]
    public void ShowRequestsReachTheActivityByType()
    {
        Engine.Reset();
        Spawn("OPPO");
        foreach (var type in new[] { 1, 2, 11, 22, 3, 4, 5, 33, 6, 7 })
        {
            SDKManager.GetInstance().AdShowRequest_Unity(type, 100 + type);
        }
        // The second symbol checks that type 4 routes differently, printing showInterstitialAd
        // where the first symbol printed showFullVideo.
        SDKManager.GetInstance().symbol = "魅族";
        SDKManager.GetInstance().AdShowRequest_Unity(4, 2001);
        Assert.Equal(new[]
        {
            "activity.showBanner(101)",
            "activity.closeBanner(102)",
            "activity.showNativeBanner(111)",
            "activity.closeNativeBanner(122)",
            "activity.showInterstitialAd(103)",
            "activity.showFullVideo(104)",
            "activity.showRewardVideo(105)",
            "activity.showNativeInterstitialAd(133)",
            "activity.showSplashAd()",
            "activity.showInterstitialAd(2001)",
        }, Engine.Log);
    }

    [Fact]
    public void BackButtonQuitsNativelyOrOnASecondPressWithinTheCooldown()
    {
        Engine.Reset();
        Spawn("VIVO");
        Run(Step, KeyCode.Escape);
        Assert.Equal(new[] { "activity.onQuitGame()" }, Engine.Log);
        Engine.Reset();
        Spawn("魅族", 2f);
        // The second press comes 2.1 s after the first, beyond the 2 s cooldown, so it counts as a
        // first press again. The third comes 1.5 s later, inside the cooldown, and quits.
        Run(2.1f, KeyCode.Escape);
        Run(1.5f, KeyCode.Escape);
        Assert.False(Engine.QuitRequested);
        Run(Step, KeyCode.Escape);
        Assert.True(Engine.QuitRequested);
        var firstPress = new[] { "OTHER第一次点击退出", "activity.showInterstitialAd(1001)", "Toast: 再按一次退出" };
        Assert.Equal(firstPress.Concat(firstPress).Concat(new[] { "OTHER第二次点击退出", "Application.Quit()" }), Engine.Log);
    }

    [Fact]
    public void CallbacksLogAndAFailureWhileASkipIsPendingToastsOnce()
    {
        Engine.Reset();
        var manager = Level();
        var callbacks = new[] { "onAdReady", "onAdShow", "onAdClose", "onAdClick", "onAdFailed", "onAdComplete" };
        foreach (var callback in callbacks)
        {
            Send(callback);
        }
        // With the skip state set, the first failure toasts and clears the state, so the second
        // failure only logs.
        manager.videoState = "跳过";
        Send("onAdFailed");
        Send("onAdFailed");
        var failed = "WDunity_onAdFailed:3001";
        Assert.Equal(callbacks.Select(callback => "WDunity_" + callback + ":3001")
            .Concat(new[] { failed, "Toast: 广告未准备好，请稍后再试！", failed }), Engine.Log);
        // A failure never loads the next level.
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("", manager.videoState);
    }

    [Fact]
    public void CompletedVideoSkipsTheLevelOnce()
    {
        Engine.Reset();
        var manager = Level();
        var oldUi = GameObject.Find("InGameUi");
        manager.videoState = "跳过";
        // Completion goes through UiManager.Skip2 to build index 1. The old InGameUi is destroyed
        // while the kept manager survives.
        Send("onAdComplete");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Same(manager.gameObject, GameObject.Find("SDKManager"));
        Assert.False(oldUi);
        Assert.Equal("", manager.videoState);
        // The next level has its own InGameUi, which a second completion must leave alone.
        new GameObject("InGameUi").AddComponent<UiManager>();
        // The state was cleared by the first completion, so the level stays at 1.
        Send("onAdComplete");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }
}
