/*
 * Shows the game's ads through the ad service: an interstitial when a mission opens, unless the
 * player bought "BuyAd" or the server says no, at most every AppConst.NormalAdCd seconds, and a
 * rewarded ad that pays only when watched to the end.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager
{
    private static AdManager m_Instance;

    public static AdManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new AdManager();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// The ad service's default interstitial placement.
    /// </summary>
    private const string InterstitialPlaceId = "video";

    private float m_LastAdTime;

    public void Init()
    {
        m_LastAdTime = -AppConst.NormalAdCd;
        Advertisement.Initialize(AppConst.UnityAdId, false);
    }

    public void ShowAd()
    {
        if (GameDataManager.Instance.GetPurchaseInfo("BuyAd") || !GameDataManager.Instance.IsShowAd)
        {
            return;
        }
        if (Time.realtimeSinceStartup - m_LastAdTime < AppConst.NormalAdCd || !Advertisement.IsReady(InterstitialPlaceId))
        {
            return;
        }
        m_LastAdTime = Time.realtimeSinceStartup;
        Advertisement.Show(InterstitialPlaceId, new ShowOptions());
    }

    public void ShowRewardAd(Action AdFinishCallback)
    {
        if (!Advertisement.IsReady(AppConst.UnityRewardPlaceId))
        {
            WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowAdNotReady();
            return;
        }
        Advertisement.Show(AppConst.UnityRewardPlaceId, new ShowOptions
        {
            resultCallback = (result) =>
            {
                if (result == ShowResult.Finished)
                {
                    AdFinishCallback();
                }
                else
                {
                    WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowAdNotReady();
                }
            }
        });
    }
}
