/*
 * Boots the game and routes the player between the start screen, missions and chapters. Awake
 * registers the singleton, caps the frame rate, creates the asset bundle manager and starts an
 * async load for every AssetBundleNames value. A coroutine then polls until loading ends before
 * Init instantiates UIRoot and adds the other manager components in a fixed order. Init asks a
 * server for ad info and opens the start window at once; ServerBackInfo applies the reply to saved
 * data whenever it arrives. AdInfo is the JSON shape of that reply.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }
    public WindowManager m_WindowManager { get; private set; }
    public MissionManager m_MissionManager { get; private set; }

    private void Awake()
    {
        // Assigned first so that GameManager.Instance is set before any of the components created
        // below exist.
        Instance = this;

        Application.backgroundLoadingPriority = ThreadPriority.Normal;
        Application.targetFrameRate = 30;

        // AssetBundleManager must be added and initialised here, because the loop below reaches it
        // through AssetBundleManager.Instance.
        gameObject.AddComponent<AssetBundleManager>().Init();

        //预加载热更新包
        var assets = Enum.GetValues(typeof(AssetBundleNames));
        // One async load is started per enum value and the loads overlap; completion is detected
        // by polling in WaitForLoadAllAssetBundles, not by callbacks.
        for (int i = 0; i < assets.Length; i++)
        {
            AssetBundleManager.Instance.LoadAssetBundleAsync((AssetBundleNames)assets.GetValue(i));
        }

        // Init is deferred until the loads finish, because its first step loads the UIRoot prefab
        // from the prefabs bundle.
        StartCoroutine(WaitForLoadAllAssetBundles());
    }

    void Init()
    {
        var uiObj = AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, "UIRoot");
        Instantiate(uiObj).GetComponent<UIRoot>().Init();

        this.gameObject.AddComponent<GameDataManager>().Init();

        this.gameObject.AddComponent<CoroutineManager>().Init();

        this.gameObject.AddComponent<HttpRequestManager>().Init();

        this.gameObject.AddComponent<LanguageManager>().Init();

        this.gameObject.AddComponent<SoundManager>().Init();

        this.gameObject.AddComponent<IAPManager>().Init();

        AdManager.Instance.Init();

        this.gameObject.AddComponent<NotificationManager>().Init();

        // Both components are added before either Init runs, and they are kept in fields for
        // StartMission and BackToStart.
        m_WindowManager = this.gameObject.AddComponent<WindowManager>();
        m_MissionManager = this.gameObject.AddComponent<MissionManager>();

        m_WindowManager.Init();
        m_MissionManager.Init();

        // Only Chinese and ChineseSimplified pick the CN address; ChineseTraditional falls to
        // default here, although LanguageManager.GetNowLanguage maps it to Chinese text.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
                // With Request's defaults, a failed request still calls back with a default AdInfo
                // and then retries every 10 seconds, so ServerBackInfo can run more than once.
                HttpRequestManager.Instance.Request<AdInfo>(AppConst.AdUrlCN, (info) =>
                {
                    ServerBackInfo(info);
                });
                break;
            default:
                HttpRequestManager.Instance.Request<AdInfo>(AppConst.AdUrl, (info) =>
                {
                    ServerBackInfo(info);
                });
                break;
        }

        // Opened without waiting for the server; ServerBackInfo looks this window up later and
        // changes it only if it is still open.
        m_WindowManager.OpenWindow<Window_Start>(WindowName.Window_Start);
    }

    public void StartMission(MissionName name)
    {
        m_WindowManager.CloseWindow(WindowName.Window_Start);
        m_WindowManager.OpenWindow<Window_Bag>(WindowName.Window_Bag);
        m_WindowManager.OpenWindow<Window_Common>(WindowName.Window_Common);
        // A null PreScene makes MissionManager show the black loading screen instead of a scene
        // transition.
        m_MissionManager.OpenMission(name, null);
    }

    public void BackToStart()
    {
        // CloseMissionNow dereferences the current mission, so a mission must be open when this is
        // called.
        m_MissionManager.CloseMissionNow();
        //从开始界面直接进入的额外关卡没有打开背包和公共界面
        var common = m_WindowManager.GetWindow<Window_Common>(WindowName.Window_Common);
        // A present Window_Common shows the mission was entered through StartMission, which also
        // opened the bag.
        if (common != null)
        {
            m_WindowManager.CloseWindow(WindowName.Window_Bag);
            m_WindowManager.CloseWindow(WindowName.Window_Common);
            common.HideBlackScreen(true);
        }
        m_WindowManager.OpenWindow<Window_Start>(WindowName.Window_Start);
    }

    /// <summary>
    /// Always returns true; with IsSave the mission enum value is stored as an int under
    /// AppConst.LastSceneTag.
    /// </summary>
    public bool GoTo(MissionName name, bool IsSave = true, GameObject PreScene = null)
    {
        //保存场景进度
        if (IsSave)
        {
            GameDataManager.Instance.SaveMissionData(AppConst.LastSceneTag, (int)name);
        }

        MissionManager.Instance.OpenMission(name, PreScene);

        return true;
    }

    void ServerBackInfo(AdInfo info)
    {
        GameDataManager.Instance.IsShowAd = info.showInters;

        // DiscountTime is recorded only from the first reply handled, which can be the default
        // AdInfo from a failed request with time 0.
        if (!GameDataManager.Instance.SaveDiscountTime)
        {
            GameDataManager.Instance.SaveDiscountTime = true;
            GameDataManager.Instance.DiscountTime = info.time;
        }

        // A time of 0, as in the default reply, leaves ServerTime and the sign countdown
        // unchanged.
        if (info.time != 0)
        {
            GameDataManager.Instance.ServerTime = info.time;

            var start = WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start);
            if (start != null)
            {
                // Remaining sign cooldown, e.g. SignCD 600 with info.time 1200 and LastSignTime
                // 1000 gives 600 - 200 = 400.
                start.m_signLeaveTime = (int)(AppConst.SignCD - (info.time - GameDataManager.Instance.LastSignTime));
            }
        }

        // Resets the watched-ad count once info.time is 86400 or more past LastWatchAdTime; the
        // stored time moves to info.time, so the next reset needs another 86400.
        if (info.time - GameDataManager.Instance.LastWatchAdTime >= 86400L)
        {
            GameDataManager.Instance.WatchAdCount = 0;
            GameDataManager.Instance.LastWatchAdTime = info.time;
        }

        if (info.showInters)
        {
            var start = WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start);
            if (start != null)
            {
                start.m_MoreGameGo.SetActive(true);
            }
        }
    }

    #region 章节业务逻辑

    public void EnterChapter2()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_mandown);
        // The broom is removed from the bag and the chapter index stored before GoTo saves
        // progress and opens Mission7.
        WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).DeleteItem("M3Broom");
        GameDataManager.Instance.ChapterIndex = 2;
        Instance.GoTo(MissionName.Mission7);
    }

    public void EnterChapter3()
    {
        GameDataManager.Instance.ChapterIndex = 3;
        Instance.GoTo(MissionName.Mission5);
    }

    public void EnterChapter4()
    {
        WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common).ShowMissionName(false);
        GameDataManager.Instance.ChapterIndex = 4;
        Instance.GoTo(MissionName.Mission10);
    }

    public void EnterChapter5()
    {
        GameDataManager.Instance.ChapterIndex = 5;
        GameDataManager.Instance.SaveMissionData("ScriptChapter", 5);
        GameDataManager.Instance.SaveMissionData("OpenM6LeftTable", 0);
        GameDataManager.Instance.SaveMissionData("OpenM6RightTable", 0);

        var mission = MissionManager.Instance.m_MissionNow;
        // Only Mission10 or Mission5, the missions chapters 4 and 3 enter, rerun InitOperation so
        // they pick up the data saved above.
        if (mission.m_MissionName == MissionName.Mission10 || mission.m_MissionName == MissionName.Mission5)
        {
            mission.InitOperation();
        }
    }
    #endregion

    public void GameTimeScale(float time)
    {
        Time.timeScale = time;
        // Every audio source's pitch follows the time scale, so 0.5 slows the game and lowers the
        // sound together.
        SoundManager.Instance.m_ASBGM.pitch = SoundManager.Instance.m_RainBGM.pitch = SoundManager.Instance. m_ASEffect.pitch = time;
    }

    IEnumerator WaitForLoadAllAssetBundles()
    {
        while (AssetBundleManager.Instance.IsLoadAseetBundle)
        {
            // Yielding 0 waits one frame, so the flag is checked once per frame.
            yield return 0;
        }
        Init();
    }
}

/// <summary>
/// JsonUtility fills these public fields; missing fields keep the defaults shown, which are also
/// what a failed request delivers.
/// </summary>
[Serializable]
public class AdInfo
{
    public long time;
    public bool showInters = true;
    public string chinaView = string.Empty;
    public string moregame = string.Empty;
}
