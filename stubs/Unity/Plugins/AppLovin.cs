// Stand-in for the AppLovin ads plug-in (class AppLovin): no ad network is reached. Every call is
// accepted; PreloadInterstitial makes an interstitial ready at once, and ShowInterstitial shows it
// and closes it: on the next frame the listener object named by SetUnityAdListener gets
// onAppLovinEventReceived("DISPLAYEDINTER") and then onAppLovinEventReceived("HIDDENINTER"), the
// close event AdManager waits for.
using UnityEngine;

public static class AppLovin
{
    /// <summary>The method the SDK calls on the listener object, with the event's name.</summary>
    const string EventMethod = "onAppLovinEventReceived";

    static string s_strListener;
    static bool s_isInterstitialReady;

    static AppLovin() { StandIn.Player.ResetHooks += Reset; }

    static void Reset()
    {
        s_strListener = null;
        s_isInterstitialReady = false;
    }

    public static void InitializeSdk() { }

    /// <summary>The name of the object whose onAppLovinEventReceived(string) hears the ad events.</summary>
    public static void SetUnityAdListener(string gameObjectName) { s_strListener = gameObjectName; }

    public static void PreloadInterstitial() { s_isInterstitialReady = true; }

    public static bool HasPreloadedInterstitial() { return s_isInterstitialReady; }

    /// <summary>Uses up the preloaded ad; next frame the listener hears it shown and then closed.</summary>
    public static void ShowInterstitial()
    {
        s_isInterstitialReady = false;
        string listener = s_strListener;
        if (string.IsNullOrEmpty(listener)) return;
        StandIn.Player.NextFrame(() =>
        {
            GameObject.Find(listener).SendMessage(EventMethod, "DISPLAYEDINTER");
            GameObject.Find(listener).SendMessage(EventMethod, "HIDDENINTER");
        });
    }
}
