// Stand-in for the IGAWorks plug-ins (IgaworksUnityAOS.IgaworksUnityPluginAOS for Android, with
// its Adbrix, Common and LiveOps parts, and the iOS components IgaworksCorePluginIOS,
// AdBrixPluginIOS and LiveOpsPluginIOS): no analytics or live-ops service is reached. Every call
// is accepted and does nothing, except LiveOps.requestPopupResource, which calls the game's
// OnRequestPopupResource(true) on the next frame (the popup resources "loaded"), and the Android
// analytics events and client pushes, which the shell prints as the game asked for them.
using System;
using UnityEngine;

namespace IgaworksUnityAOS
{
    public static class IgaworksUnityPluginAOS
    {
        /// <summary>The game's handler for a live-ops popup's cancel button.</summary>
        public static Action OnLiveOpsCancelPopupBtnClick;
        /// <summary>The game's handler for the answer to LiveOps.requestPopupResource.</summary>
        public static Action<bool> OnRequestPopupResource;

        static IgaworksUnityPluginAOS()
        {
            StandIn.Player.ResetHooks += () => { OnLiveOpsCancelPopupBtnClick = null; OnRequestPopupResource = null; };
        }

        public static void InitPlugin() { }

        public static class Common
        {
            public static void setUserId(string userId) { }
            public static void startSession() { }
            public static void endSession() { }
        }

        public static class Adbrix
        {
            public enum Currency { KR_KRW, US_USD, JP_JPY }

            public static void firstTimeExperience(string name) { StandIn.Shell.Say("Adbrix firstTimeExperience " + name); }
            public static void retention(string name, string param) { StandIn.Shell.Say("Adbrix retention " + name + " " + param); }
            public static void purchase(string orderId, string productId, string productName, double price, int quantity, Currency currency, string category)
            {
                StandIn.Shell.Say("Adbrix purchase " + productId + " x" + quantity + " " + price + " " + currency);
            }
        }

        public static class LiveOps
        {
            public static void initialize() { }
            public static void resume() { }
            public static void enableService(bool enable) { }
            public static void setLiveOpsPopupEventListener() { }
            public static void showPopUp(string spaceKey) { }

            /// <summary>On the next frame, tells the game's OnRequestPopupResource that the resources loaded.</summary>
            public static void requestPopupResource()
            {
                StandIn.Player.NextFrame(() =>
                {
                    Action<bool> handler = OnRequestPopupResource;
                    if (handler != null) handler(true);
                });
            }

            /// <summary>No device shows it: the shell says what was scheduled.</summary>
            public static void setNormalClientPushEvent(long second, string contentText, int eventId, bool alwaysIsShown)
            {
                StandIn.Shell.Say("LiveOps push " + eventId + " in " + second + "s: " + contentText);
            }

            public static void cancelClientPushEvent(int eventId) { StandIn.Shell.Say("LiveOps push " + eventId + " cancelled"); }
        }
    }
}

/// <summary>The iOS IGAWorks core component: added to the game's Adbrix object, does nothing.</summary>
public class IgaworksCorePluginIOS : MonoBehaviour { }

/// <summary>The iOS AdBrix component: its calls do nothing.</summary>
public class AdBrixPluginIOS : MonoBehaviour
{
    public static void FirstTimeExperience(string name) { }
    public static void Retention(string name) { }
}

/// <summary>The iOS live-ops component: its calls do nothing.</summary>
public class LiveOpsPluginIOS : MonoBehaviour
{
    public static void LiveOpsPopupShowPopups(string spaceKey) { }
    public static void LiveOpsRegisterLocalPushNotification(int localPushId, string date, string body, string button, string soundName, int badgeNumber, string customPayload) { }
    public static void LiveOpsCancelLocalPush(int localPushId) { }
}
