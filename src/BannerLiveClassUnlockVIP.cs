/*
 * Shows the full live class banner that offers a VIP unlock. Start logs a view of it, with the
 * static popup type fields set before each tracking call, and loads its art and sound through
 * FetchDataPopup. CloseBanner logs the close and destroys the banner. RegisterNow records live
 * class as the source and, half a second later, calls MHBLClass.MoveMHBL.
 */
using DG.Tweening;
using UnityEngine;
using AdjustMKTPopup;
using Cysharp.Threading.Tasks;

public class BannerLiveClassUnlockVIP : MarketingPopup
{
    void Start()
    {
        InitData();
    }
    void InitData()
    {
        NonVipInstall.typePopupNormal = NonVipInstall.TYPE_POPUP_NORMAL.LiveclassFull;
        NonVipInstall.typePopupNormalView = NonVipInstall.TYPE_POPUP_NORMAL_VIEW.LiveclassFull_View;
        NonVipInstall.Tracking_Popup_Normal_View();
        UsingFirebaseAnalytic.instance.TrackingPopupViewClose_LiveClassFull(true);

        // Not awaited: the popup content loads in the background while Start returns.
        FetchDataPopup("LiveclassFull", imgBackground, imgClose, audioSource, transform.parent).Forget();
    }
    public void CloseBanner()
    {

        NonVipInstall.typePopupNormal = NonVipInstall.TYPE_POPUP_NORMAL.None;
        NonVipInstall.typePopupNormalX = NonVipInstall.TYPE_POPUP_NORMAL_X.LiveclassFull_X;
        NonVipInstall.Tracking_Popup_Normal_Close();
        UsingFirebaseAnalytic.instance.TrackingPopupViewClose_LiveClassFull(false);
        Destroy(gameObject);
    }
    public void RegisterNow()
    {
        // Zero scale hides the banner at once while the object stays alive.
        transform.localScale = Vector3.zero;
        WaitingCycle.WaitingForResponse(FindObjectOfType<LiveClassController>().canvas2.transform);
        UsingFirebaseAnalytic.instance.ClickBannerUnlockVIPFromLiveclass();
        DataManager.Instance.jalnenixState.channelInfoParent = CHANNEL_INFO_PARENT.LiveClassFull;
        DataManager.Instance.jalnenixState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.LIVECLASS;
        UsingFirebaseAnalytic.instance.SetSourceRegisterResult(REGISTER_RESULT_SOURCE.LiveClassFull);
        TaskUtil.Delay(this, () =>
        {
            MHBLClass.MoveMHBL();
        }, 0.5f);
    }
}
