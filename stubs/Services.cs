// Stand-ins for the outside services the scripts call: analytics, marketing popups, the purchase
// screen (a billing service) and the device's speech plug-in. They only report what they are told.
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Analytics stand-in: reports each tracked event.
/// </summary>
public class UsingFirebaseAnalytic
{
    public static UsingFirebaseAnalytic instance = new UsingFirebaseAnalytic();

    public void TrackingPopupViewClose_LiveClassFull(bool isView)
    {
        Engine.Report("analytics: live class full popup " + (isView ? "view" : "close"));
    }

    public void ClickBannerUnlockVIPFromLiveclass()
    {
        Engine.Report("analytics: click banner unlock VIP from live class");
    }

    public void SetSourceRegisterResult(Enum source)
    {
        Engine.Report("analytics: register result source " + source);
    }
}

/// <summary>
/// Purchase screen stand-in (a billing service): nothing is ever paid; it only reports the move.
/// </summary>
public class MHBLClass
{
    public static void MoveMHBL()
    {
        Engine.Report("purchase screen: opened, unpaid");
    }
}

/// <summary>
/// The device's speech recogniser plug-in; nothing here listens.
/// </summary>
public class CustomSpeechRecognizer : MonoBehaviour
{
}

namespace AdjustMKTPopup
{
    /// <summary>
    /// Marketing tracking stand-in: reports the popup type it is told.
    /// </summary>
    public static class NonVipInstall
    {
        public enum TYPE_POPUP_NORMAL { None, LiveclassFull }
        public enum TYPE_POPUP_NORMAL_VIEW { None, LiveclassFull_View }
        public enum TYPE_POPUP_NORMAL_X { None, LiveclassFull_X }

        public static TYPE_POPUP_NORMAL typePopupNormal;
        public static TYPE_POPUP_NORMAL_VIEW typePopupNormalView;
        public static TYPE_POPUP_NORMAL_X typePopupNormalX;

        public static void Tracking_Popup_Normal_View()
        {
            Engine.Report("marketing: popup " + typePopupNormal + " " + typePopupNormalView);
        }

        public static void Tracking_Popup_Normal_Close()
        {
            Engine.Report("marketing: popup " + typePopupNormal + " " + typePopupNormalX);
        }
    }

    /// <summary>
    /// Marketing popup stand-in: the service's art and sound are not fetched; it reports the request.
    /// </summary>
    public class MarketingPopup : MonoBehaviour
    {
        public Image imgBackground;
        public Image imgClose;
        public AudioSource audioSource;

        protected UniTask FetchDataPopup(string popupName, Image background, Image close, AudioSource audio, Transform parent)
        {
            Engine.Report("marketing: fetch popup " + popupName);
            return UniTask.CompletedTask;
        }
    }
}
