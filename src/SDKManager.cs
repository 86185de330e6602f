using System;
using UnityEngine;

/// <summary>
/// Singleton bridge to the current Android activity. Start sends ad setup calls chosen by symbol,
/// and AdShowRequest_Unity turns numeric type codes into activity method calls. The public on*
/// methods log ad events and finish a pending skip.
/// </summary>
public class SDKManager : MonoBehaviour
{
    /// <summary>
    /// Set by whichever of Awake or GetInstance runs first; Awake destroys any later copy so only
    /// one manager persists.
    /// </summary>
    private static SDKManager instance;
    public int winCount;

    private AndroidJavaClass ac;
    /// <summary>
    /// Cached once in Start and reused by InitializeAds and the toast code in Update and
    /// onAdFailed; it stays null unless Start ran on Android.
    /// </summary>
    private AndroidJavaObject ao;
    /// <summary>
    /// Selects the ad ids in Start, the Escape behaviour in Update and the type 4 routing in
    /// AdShowRequest_Unity; an empty or unlisted value gets no ad setup in Start.
    /// </summary>
    public string symbol = "";
    /// <summary>
    /// When it equals the marker checked in onAdFailed and onAdComplete, the next of those
    /// callbacks acts once and resets it to empty.
    /// </summary>
    public string videoState = "";
    /// <summary>
    /// Length in seconds of the double-press window; backButtonTimer counts up to it after the
    /// first Escape press.
    /// </summary>
    public float backButtonCooldown;
    float backButtonTimer;
    private bool backButtonPressed = false;

    /// <summary>
    /// Instances come from the scene or from AddComponent in GetInstance, so other code cannot
    /// create one with new.
    /// </summary>
    private SDKManager() { }

    public static SDKManager GetInstance()
    {
        // The scene's manager holds the store symbol, so it is found even before its Awake.
        if (instance == null)
        {
            instance = FindObjectOfType<SDKManager>();
            if (instance == null)
            {
                // A manager made here has an empty symbol, so its Start sets up no ads.
                instance = new GameObject("SDKManager").AddComponent<SDKManager>();
            }
        }
        return instance;
    }
    private void Awake()
    {
        gameObject.name = "SDKManager";
        // Unity's bool check treats a destroyed instance as absent, so a fresh copy can take over
        // after the old one is gone. GetInstance may find this one first.
        if (instance && instance != this)
        {
            // Removing the duplicate at once and returning keeps it from replacing instance or
            // being marked persistent.
            DestroyImmediate(gameObject);
            return;
        }
        // Keeping the object across scene loads keeps the repeating ShowB timer and the callback
        // target alive.
        DontDestroyOnLoad(gameObject);
        instance = this;
    }

    void Start()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The using block disposes the class handle, so the field ac points to a disposed
            // object afterwards; only ao is used later.
            using (ac = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                this.ao = ac.GetStatic<AndroidJavaObject>("currentActivity");
                // Each branch sends four init calls with a method name, an id given twice, a slot
                // number and -1. The slots 201 and 1001 match the params later passed for banner
                // (ShowB) and interstitial (Update).
                if (symbol == "糖果")
                {
                    InitializeAds("initBanner", "12120", "12120", 201, -1);
                    InitializeAds("initInterstitialAd", "12121", "12121", 1001, -1);
                    InitializeAds("initFullVideo", "12122", "12122", 2001, -1);
                    InitializeAds("initRewardVideo", "jili", "jili", 3001, -1);
                    // The first banner request comes after 1.5 seconds, then one every 30 seconds.
                    InvokeRepeating("ShowB", 1.5f, 30f);
                }
                else if (symbol == "7723")
                {
                    InitializeAds("initBanner", "12123", "12123", 201, -1);
                    InitializeAds("initInterstitialAd", "12124", "12124", 1001, -1);
                    InitializeAds("initFullVideo", "12125", "12125", 2001, -1);
                    InitializeAds("initRewardVideo", "jili", "jili", 3001, -1);
                    InvokeRepeating("ShowB", 1.5f, 30f);
                }
                else if (symbol == "锤子")
                {
                    InitializeAds("initBanner", "12117", "12117", 201, -1);
                    InitializeAds("initInterstitialAd", "12118", "12118", 1001, -1);
                    InitializeAds("initFullVideo", "12119", "12119", 2001, -1);
                    InitializeAds("initRewardVideo", "jili", "jili", 3001, -1);
                    InvokeRepeating("ShowB", 1.5f, 30f);
                }
                else if (symbol == "咪咕")
                {
                    InitializeAds("initBanner", "12126", "12126", 201, -1);
                    InitializeAds("initInterstitialAd", "12127", "12127", 1001, -1);
                    InitializeAds("initFullVideo", "12128", "12128", 2001, -1);
                    InitializeAds("initRewardVideo", "jili", "jili", 3001, -1);
                    // This branch requests the banner once after 1.5 seconds and never repeats it.
                    Invoke("ShowB", 1.5f);
                }
                else if (symbol == "海启分")
                {
                    InitializeAds("initBanner", "12480", "12480", 201, -1);
                    InitializeAds("initInterstitialAd", "12479", "12479", 1001, -1);
                    InitializeAds("initFullVideo", "12478", "12478", 2001, -1);
                    InitializeAds("initRewardVideo", "jili", "jili", 3001, -1);
                    InvokeRepeating("ShowB", 1.5f, 30f);
                }
                else if (symbol == "爱奇艺")
                {
                    InitializeAds("initBanner", "12435", "12435", 201, -1);
                    InitializeAds("initInterstitialAd", "12434", "12434", 1001, -1);
                    InitializeAds("initFullVideo", "12433", "12433", 2001, -1);
                    InitializeAds("initRewardVideo", "jili", "jili", 3001, -1);
                    // Only this branch calls login on the activity, after its ad init calls.
                    ao.Call("login");
                    InvokeRepeating("ShowB", 1.5f, 30f);
                }
                else if (symbol == "2345")
                {
                    InitializeAds("initBanner", "13545", "13545", 201, -1);
                    InitializeAds("initInterstitialAd", "13546", "13546", 1001, -1);
                    InitializeAds("initFullVideo", "13547", "13547", 2001, -1);
                    InitializeAds("initRewardVideo", "jili", "jili", 3001, -1);
                    InvokeRepeating("ShowB", 1.5f, 30f);
                }
            }
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // For these symbols the activity's onQuitGame handles the exit, with no double-press
            // check.
            if (symbol == "OPPO" || symbol == "VIVO" || symbol == "爱奇艺" || symbol == "联想" || symbol == "美图")
            {
                Quit_Unity();
            }
            else if (backButtonPressed)
            {
                Debug.Log("OTHER第二次点击退出");
                // A second press before the timer reaches backButtonCooldown quits.
                Application.Quit();
            }
            else
            {
                Debug.Log("OTHER第一次点击退出");
                // On the first press the game shows an interstitial (type 3, slot 1001), opens the
                // window by resetting the timer, and shows a short toast.
                AdShowRequest_Unity(3, 1001);
                backButtonPressed = true;
                backButtonTimer = 0.0f;
                if (Application.platform == RuntimePlatform.Android)
                {
                    AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");
                    // Android toasts must be shown on the UI thread, so the call is wrapped in
                    // runOnUiThread. The delegate captures toastClass and this.ao.
                    this.ao.Call("runOnUiThread", new AndroidJavaRunnable(delegate
                    {
                        toastClass
                            .CallStatic<AndroidJavaObject>("makeText",
                                this.ao,
                                "再按一次退出",
                                toastClass.GetStatic<int>("LENGTH_SHORT"))
                            .Call("show");
                    }));
                }
            }
        }
        // The timer runs every frame. With a cooldown of 2 at 60 fps, the window closes about 120
        // frames after the press, when the timer is clamped and the flag cleared. If the cooldown
        // is 0 or less this block never runs, so the flag stays set and the next press quits.
        if (this.backButtonTimer < this.backButtonCooldown)
        {
            this.backButtonTimer += Time.deltaTime;
            if (this.backButtonTimer >= this.backButtonCooldown)
            {
                this.backButtonTimer = this.backButtonCooldown;
                this.backButtonPressed = false;
                return;
            }
        }
    }

    /// <summary>
    /// Public so that Invoke and InvokeRepeating can call it by name.
    /// </summary>
    public void ShowB()
    {
        AdShowRequest_Unity(1, 201);
    }

    private void InitializeAds(string Method, string adId, string openId, int param, int limit)
    {
        // Depends on the cached ao, so it works only after Start has fetched the activity.
        ao.Call(Method, adId, openId, param, limit);
    }

    /// <summary>
    /// Codes 1/2 show or close the banner, 11/22 the native banner, 3 the interstitial, 4 the full
    /// video, 5 the reward video, 33 the native interstitial, and 6 the splash, which ignores
    /// param. Other codes do nothing. Each call looks up the activity again instead of using the
    /// cached field.
    /// </summary>
    public void AdShowRequest_Unity(int Type, int param)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass ac = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject ao = ac.GetStatic<AndroidJavaObject>("currentActivity");
                if (ao != null)
                {
                    if (Type == 1)
                    {
                        ao.Call("showBanner", param);
                    }
                    else if (Type == 2)
                    {
                        ao.Call("closeBanner", param);
                    }
                    else if (Type == 11)
                    {
                        ao.Call("showNativeBanner", param);
                    }
                    else if (Type == 22)
                    {
                        ao.Call("closeNativeBanner", param);
                    }
                    else if (Type == 3)
                    {
                        ao.Call("showInterstitialAd", param);
                    }
                    else if (Type == 4)
                    {
                        // For this one symbol, type 4 is served by the interstitial method.
                        if (symbol == "魅族")
                        {
                            ao.Call("showInterstitialAd", param);
                        }
                        else
                        {
                            ao.Call("showFullVideo", param);
                        }
                    }
                    else if (Type == 5)
                    {
                        ao.Call("showRewardVideo", param);
                    }
                    else if (Type == 33)
                    {
                        ao.Call("showNativeInterstitialAd", param);
                    }
                    else if (Type == 6)
                    {
                        ao.Call("showSplashAd");
                    }
                }
            }
        }
    }

    public void Quit_Unity()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass ac = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject ao = ac.GetStatic<AndroidJavaObject>("currentActivity");
                // Unlike AdShowRequest_Unity, this path calls the activity without a null check.
                ao.Call("onQuitGame");
            }
        }
    }

    /// <summary>
    /// These callback methods each log their event with a WDunity_ prefix; only onAdFailed and
    /// onAdComplete change state.
    /// </summary>
    public void onAdReady(object obj)
    {
        Debug.Log("WDunity_onAdReady:" + obj.ToString());
    }

    public void onAdClose(object obj)
    {
        Debug.Log("WDunity_onAdClose:" + obj.ToString());
    }

    public void onAdShow(object obj)
    {
        Debug.Log("WDunity_onAdShow:" + obj.ToString());
    }

    public void onAdFailed(object obj)
    {
        Debug.Log("WDunity_onAdFailed:" + obj.ToString());
        // A failure while a skip is pending shows a toast on the UI thread. It then clears the
        // marker, so a later onAdComplete grants no skip.
        if(videoState == "跳过")
        {
            AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");
            this.ao.Call("runOnUiThread", new AndroidJavaRunnable(delegate {
                toastClass
                    .CallStatic<AndroidJavaObject>("makeText",
                        this.ao,
                        "广告未准备好，请稍后再试！",
                        toastClass.GetStatic<int>("LENGTH_SHORT"))
                    .Call("show");
            }));

            videoState = "";
        }
    }

    public void onAdClick(object obj)
    { 
        Debug.Log("WDunity_onAdClick:" + obj.ToString());
    }

    public void onAdComplete(object obj)
    {
        Debug.Log("WDunity_onAdComplete:" + obj.ToString());

        if (videoState == "跳过")
        {
            // The skip is granted through the UiManager on the object named InGameUi. The marker
            // is cleared afterwards so a repeated completion does not skip twice.
            GameObject.Find("InGameUi").GetComponent<UiManager>().Skip2();
            videoState = "";
        }
    }
}
