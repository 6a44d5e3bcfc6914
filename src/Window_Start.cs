/*
 * Runs the start menu window. Init builds paused DOTween tweens for the side panels, the drew
 * panel, the prod shakes and the shake-phone sign. Each Open refreshes the language, picks a
 * random character and background, applies the sound setting and shows pending unlock guides. A
 * sign-in reward cycle runs through Update: a cooldown measured against Time.realtimeSinceStartup
 * drives a countdown text, and when it ends it sets m_brewReward and starts the prod shakes. Once
 * the drew panel is fully open, a sharp upward jump in device acceleration calls GetSignReward,
 * which grants random gold, restarts the cooldown and plays the drewing tween. Init must run
 * before Open and the buttons, because they use the tweens and arrays it creates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


/// <summary>
/// Button handlers mostly play the tweens built in Init forward or backward, and Btn_DrewBack picks
/// among them by which one is playing.
/// </summary>
public class Window_Start : WindowBase
{
    public Image m_FlashImage;
    public Image m_StartImage;
    public Image m_ExtraImage;
    public Image m_SoundImage;
    public Image m_DrewImage;
    public Image m_DrewBackTrigger;
    public Image m_LightImage;
    public Image m_ShakePhoneSign;
    public Text m_SignTimeText;
    /// <summary>
    /// Not assigned in the inspector; Init reads it from the parent of m_SoundImage.
    /// </summary>
    Button m_SoundButton;
    /// <summary>
    /// Index 0 is the normal sprite and index 1 the pressed sprite, so each array needs at least
    /// two entries.
    /// </summary>
    public Sprite[] m_SoundOnSprites;
    public Sprite[] m_SoundOffSprites;
    private SpriteState m_SoundOnState;
    private SpriteState m_SoundOffState;
    public RectTransform m_FullScreenTrans;
    public RectTransform m_FullScreenMaskTrans;
    /// <summary>
    /// Init rotates entries 0 and 1, so at least two are required.
    /// </summary>
    public RectTransform[] m_KnotTrans;
    public RectTransform m_ChacaterParent;
    /// <summary>
    /// Needs at least six entries, because m_DrewingTweener addresses indices 0 to 5; every entry
    /// also gets its own shake tweener.
    /// </summary>
    public RectTransform[] m_ProdTrans;
    /// <summary>
    /// Container that Update moves vertically with the tilt, clamped to 0–50.
    /// </summary>
    public RectTransform m_ProdsTrans;
    private RectTransform m_DrewTrans;
    public RectTransform m_ButtonPanel;
    public RectTransform m_DrewPanel;
    public RectTransform m_ExtraPanel;
    /// <summary>
    /// Entry 0 is treated as the rain background, which starts the lightning Flash coroutine.
    /// </summary>
    public GameObject[] m_BgGos;
    public GameObject m_MoreGameGo;
    public ParticleMask m_RainMask;
    /// <summary>
    /// One slot per ChacaterName value, filled lazily by RandomChacater.
    /// </summary>
    GameObject[] m_ChGos;
    Sequence m_DrewTweener;
    Tweener m_ExtraTweener;
    Tweener m_ButtonTweener;
    Tweener[] m_ProdTweener;
    Tweener m_ShakeTweener;
    Sequence m_DrewingTweener;
    Tweener m_ShakePhoneTweener;
    private string[] m_ChacaterNames;
    /// <summary>
    /// True once the cooldown has run out and the reward has not been taken yet.
    /// </summary>
    private bool m_brewReward = false;
    /// <summary>
    /// True while the drew panel is fully open and Update should read the acceleration.
    /// </summary>
    private bool m_readyToBrew = false;
    /// <summary>
    /// True from a reward until the drewing tween rewinds; it stops SetDrew from restarting the
    /// shakes.
    /// </summary>
    private bool m_brewing = false;
    private float m_lastAcc;
    /// <summary>
    /// Null until a cooldown end is known; it holds that end in Time.realtimeSinceStartup seconds.
    /// </summary>
    internal float? m_signLeaveTime;
    bool m_nowRain;
    /// <summary>
    /// Starts at -1 so the first Open refreshes the texts unless Language itself is -1.
    /// </summary>
    int m_NowLanguage = -1;

    void Update()
    {
        if (m_readyToBrew)
        {
            float acc = Mathf.Clamp(Input.acceleration.y, 0f, 1f);
            float deltaAcc = acc - m_lastAcc;
            m_lastAcc = acc;
            // Uses the unclamped reading, so tilting the other way pulls the prods down. For
            // example, y = -0.5 moves them 12.5 units per frame until they reach the 0 floor.
            float y = Mathf.Clamp(m_ProdsTrans.anchoredPosition.y + (Input.acceleration.y) * 25, 0f, 50f);
            m_ProdsTrans.anchoredPosition = new Vector2(0f, y);
            // Checked per frame, so the jump must happen between two consecutive frames.
            if (deltaAcc >= 0.5f && m_brewReward)
            {
                GetSignReward();
            }
        }
        if (m_signLeaveTime != null)
        {
            float leaveTime = (float)(m_signLeaveTime - Time.realtimeSinceStartup);
            if (leaveTime > 0f)
            {
                // Whole seconds only. 3725.6 becomes 01:02:05; the "hh" format shows the hours
                // component without days, so a span over 24 hours loses its day part.
                System.TimeSpan leaveTimeSpan = new System.TimeSpan(0, 0, 0, (int)leaveTime);
                m_SignTimeText.text = string.Format("{0:hh\\:mm\\:ss}", leaveTimeSpan);
            }
            else
            {
                // Only the first frame after expiry flips the flag and starts the shakes; the text
                // is cleared on every frame after that.
                if (m_brewReward == false)
                {
                    m_brewReward = true;
                    SetDrew();
                }

                m_SignTimeText.text = string.Empty;
            }
        }
    }

    public override void Init(WindowManager manager, WindowName name)
    {
        base.Init(manager, name);
        // With height matching, the full-screen parts take UIRoot's full-screen scale and size,
        // and the rain mask gets horizontal bounds from the width scale.
        if (UIRoot.Instance.m_MatchHeight)
        {
            m_FullScreenTrans.localScale = UIRoot.Instance.m_FullScreenScale;
            m_FullScreenMaskTrans.sizeDelta = UIRoot.Instance.m_FullScreenSize;
            m_RainMask.Init(-UIRoot.Instance.m_MatchWidthSclae, UIRoot.Instance.m_MatchWidthSclae, -1f, 1f);
        }
        else
        {
            m_RainMask.Init();
        }

        
        this.m_DrewTrans = this.m_DrewImage.rectTransform;
        this.m_ChacaterNames = System.Enum.GetNames(typeof(ChacaterName));
        this.m_ChGos = new GameObject[m_ChacaterNames.Length];

        m_SoundOnState = new SpriteState();
        m_SoundOffState = new SpriteState();
        // Only the pressed sprite is set; ChargeSound assigns the normal sprite directly to the
        // image.
        m_SoundOnState.pressedSprite = m_SoundOnSprites[1];
        m_SoundOffState.pressedSprite = m_SoundOffSprites[1];
        m_SoundButton = m_SoundImage.rectTransform.parent.GetComponent<Button>();

        // The two knots sway forever in opposite directions, each with a random angle and period
        // chosen once per Init.
        m_KnotTrans[0].DORotate(new Vector3(0f, 0f, UnityEngine.Random.Range(3, 5)), UnityEngine.Random.Range(1f, 3f)).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetAutoKill(false);
        m_KnotTrans[1].DORotate(new Vector3(0f, 0f, UnityEngine.Random.Range(-5, -3)), UnityEngine.Random.Range(1f, 3f)).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetAutoKill(false);
        // Paused with auto-kill off, so the same tween can be played forward and backward many
        // times.
        m_ExtraTweener = m_ExtraPanel.DOAnchorPosX(0, 0.25f).SetAutoKill(false).Pause();
        m_ButtonTweener = m_ButtonPanel.DOAnchorPosX(800, 0.25f).SetAutoKill(false).Pause();
        // Scales, rotates and moves the drew panel together over 0.25 s. Rewinding closes the tap
        // routing back to m_DrewImage and re-evaluates the shakes; completing makes Update start
        // reading the tilt.
        m_DrewTweener = DOTween.Sequence().Append(m_DrewPanel.DOScale(Vector3.one, 0.25f)).
                Insert(0f, m_DrewPanel.DORotate(Vector3.zero, 0.25f)).
                Insert(0f, m_DrewPanel.DOAnchorPos(new Vector2(284f, -370f), 0.25f)).
                OnRewind(() => {
                    m_DrewBackTrigger.raycastTarget = false;
                    m_DrewImage.raycastTarget = true;
                    SetDrew();
                }).
                OnComplete(() => { m_readyToBrew = true; }).SetAutoKill(false).Pause();

        this.m_ProdTweener = new Tweener[m_ProdTrans.Length];
        for (int i = 0; i < m_ProdTweener.Length; i++)
        {
            // A 999-second shake that loops, so each prod jitters until SetDrew or GetSignReward
            // pauses it.
            m_ProdTweener[i] = m_ProdTrans[i].DOShakePosition(999f, new Vector2(3f, 3f), 10, 90f, false, true).SetAutoKill(false).SetLoops(-1, LoopType.Restart).Pause();
        }
        // Moves the drew image and the six prods to fixed heights over 0.5 s. Rewinding makes the
        // panel ready for another shake and ends the brewing state.
        m_DrewingTweener = DOTween.Sequence().Append(m_DrewTrans.DOAnchorPosY(-230, 0.5f)).
            Insert(0f, m_ProdTrans[0].DOAnchorPosY(340, 0.5f)).
            Insert(0f, m_ProdTrans[1].DOAnchorPosY(-160, 0.5f)).
            Insert(0f, m_ProdTrans[2].DOAnchorPosY(-150, 0.5f)).
            Insert(0f, m_ProdTrans[3].DOAnchorPosY(-180, 0.5f)).
            Insert(0f, m_ProdTrans[4].DOAnchorPosY(-190, 0.5f)).
            Insert(0f, m_ProdTrans[5].DOAnchorPosY(-220, 0.5f)).SetAutoKill(false).OnRewind(() => { m_readyToBrew = true; m_brewing = false; }).Pause();
        // Pausing fades the sign out and playing fades it in, each over one second, so callers
        // only need to pause or play it.
        m_ShakePhoneTweener = m_ShakePhoneSign.rectTransform.DORotate(new Vector3(0f, 0f, 30f), 0.1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).OnPause(() => { m_ShakePhoneSign.DOFade(0f, 1); }).OnPlay(() => { m_ShakePhoneSign.DOFade(1, 1); }).Pause();
        // Stays paused until RandomWeather picks a non-rain background.
        m_LightImage.DOFade(0f, 5).SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();

        // The more-games entry is shown only when a server time exists and ads are enabled;
        // otherwise it stays as it is.
        if (GameDataManager.Instance.ServerTime != null && GameDataManager.Instance.IsShowAd)
        {
            m_MoreGameGo.SetActive(true);
        }
    }
    public override void Open()
    {
        base.Open();
        // Without a server time the cooldown end stays unset, so Update shows no countdown and no
        // reward becomes available.
        if (GameDataManager.Instance.ServerTime != null)
        {
            // Set only once; later Opens keep the value that Update and GetSignReward work with.
            if (m_signLeaveTime == null)
            {
                // The cooldown's end on Time.realtimeSinceStartup: the sign time is stored as server
                // time plus seconds since startup, so this is the value GetSignReward sets.
                m_signLeaveTime = (float)(int)(AppConst.SignCD - (GameDataManager.Instance.ServerTime - GameDataManager.Instance.LastSignTime)).Value;
            }
        }

        if (m_NowLanguage != GameDataManager.Instance.Language)
        {
            RefreshLanguageText();
        }
        // RandomWeather must run before ChargeSound, because ChargeSound reads m_nowRain to decide
        // on the rain sound.
        RandomChacater();
        RandomWeather();
        ChargeSound();
        ChargeUnLock();
        SoundManager.Instance.PlayBGM(SoundName.bgm_mainmenu);
    }

    public void ChargeUnLock()
    {
        // The three unlock stages are checked in order, and at most one is handled per call. If
        // "GuideEnd" is already saved, only the unlock popup is shown; otherwise, closing the
        // popup starts a chain of three guide clicks, and the stage's flag is saved when the
        // second click completes.
        if(GameDataManager.Instance.GetPurchaseInfo("UnlockEnd1") && !GameDataManager.Instance.GetPurchaseInfo("GuideEnd1"))
        {
            if (GameDataManager.Instance.GetPurchaseInfo("GuideEnd"))
            {
                WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowUnLock("2058");
                GameDataManager.Instance.SavePurchaseInfo("GuideEnd1");
            }
            else
            {
                WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowUnLock("2058", () => {

                    UIRoot.Instance.m_Guide.InitClick(new Vector2(300f, 80f), 65f, string.Empty, () =>
                    {
                        UIRoot.Instance.m_Guide.InitClick(new Vector2(-285, 0), 79, string.Empty, () => {
                            UIRoot.Instance.m_Guide.InitClick(new Vector2(-190, 0), 79, "GuideEnd", null, 0);
                            GameDataManager.Instance.SavePurchaseInfo("GuideEnd1");
                        }, 0);
                    }, 0);
                });
            }
        }
        else if(GameDataManager.Instance.GetPurchaseInfo("UnlockEnd2") && !GameDataManager.Instance.GetPurchaseInfo("GuideEnd2"))
        {
            if (GameDataManager.Instance.GetPurchaseInfo("GuideEnd"))
            {
                WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowUnLock("2059");
                GameDataManager.Instance.SavePurchaseInfo("GuideEnd2");
            }
            else
            {
                WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowUnLock("2059", () => {

                    UIRoot.Instance.m_Guide.InitClick(new Vector2(300f, 80f), 65f, string.Empty, () =>
                    {
                        UIRoot.Instance.m_Guide.InitClick(new Vector2(-285, 0), 79, string.Empty, () => {
                            UIRoot.Instance.m_Guide.InitClick(Vector2.zero, 79, "GuideEnd", null, 0);
                            GameDataManager.Instance.SavePurchaseInfo("GuideEnd2");
                        }, 0);
                    }, 0);
                });
            }
        }
        else if (GameDataManager.Instance.GetPurchaseInfo("UnlockEnd3") && !GameDataManager.Instance.GetPurchaseInfo("GuideEnd3"))
        {
            if (GameDataManager.Instance.GetPurchaseInfo("GuideEnd"))
            {
                WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowUnLock("2060");
                GameDataManager.Instance.SavePurchaseInfo("GuideEnd3");
            }
            else
            {
                WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowUnLock("2060", () => {

                    UIRoot.Instance.m_Guide.InitClick(new Vector2(300f, 80f), 65f, string.Empty, () =>
                    {
                        UIRoot.Instance.m_Guide.InitClick(new Vector2(-285, 0), 79, string.Empty, () => {
                            UIRoot.Instance.m_Guide.InitClick(new Vector2(190, 0), 79, "GuideEnd", null, 0);
                            GameDataManager.Instance.SavePurchaseInfo("GuideEnd3");
                        }, 0);
                    }, 0);
                });
            }
        }
    }

    public void RefreshLanguageText()
    {
        // Recording the language first lets Open skip this method until the language changes.
        m_NowLanguage = GameDataManager.Instance.Language;
        m_StartImage.SetSpriteText(SpriteTextId.Start);
        m_ExtraImage.SetSpriteText(SpriteTextId.Extra);
    }

    public void RandomChacater()
    {
        for (int i = 0; i < m_ChGos.Length; i++)
        {
            if (m_ChGos[i] != null)
            {
                m_ChGos[i].SetActive(false);
            }
        }
        // Random.Range with ints excludes the upper bound. By default only index 0 is possible;
        // with "UnLockXXYDemon" it is 0–1, and with "UnLockBaiHu" it is 0–2. This relies on the
        // order of the ChacaterName values.
        int max = 1;
        if (GameDataManager.Instance.GetPurchaseInfo("UnLockBaiHu"))
        {
            max = 3;
        }
        else if (GameDataManager.Instance.GetPurchaseInfo("UnLockXXYDemon"))
        {
            max = 2;
        }

        int index = UnityEngine.Random.Range(0, max);
        // Characters are loaded and instantiated on first pick and reused afterwards. SetParent
        // with false keeps the prefab's local layout under m_ChacaterParent.
        if (m_ChGos[index] == null)
        {
            string chacaterName = m_ChacaterNames[index];
            GameObject chacaterPrefab = AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, chacaterName);
            m_ChGos[index] = GameObject.Instantiate(chacaterPrefab);
            RectTransform chacaterTrans = m_ChGos[index].GetComponent<RectTransform>();
            chacaterTrans.SetParent(m_ChacaterParent, false);
        }
        else
        {
            m_ChGos[index].SetActive(true);
        }
    }

    public void RandomWeather()
    {
        for (int i = 0; i < this.m_BgGos.Length; i++)
        {
            this.m_BgGos[i].SetActive(false);
        }
        // The int overload excludes the upper bound, so any background can be chosen.
        int index = UnityEngine.Random.Range(0, this.m_BgGos.Length);
        m_BgGos[index].SetActive(true);
        if (index == 0)
        {
            StartCoroutine(Flash());
            m_nowRain = true;
        }
        else
        {
            // Plays the light fade built in Init, since that tween targets m_LightImage.
            m_LightImage.DOPlay();
            m_nowRain = false;
        }
    }

    void ChargeSound()
    {
        if (GameDataManager.Instance.IsOpenSound)
        {
            m_SoundImage.sprite = m_SoundOnSprites[0];
            m_SoundButton.spriteState = m_SoundOnState;
            GameDataManager.Instance.IsOpenSound = true;
            SoundManager.Instance.PlayBGM();
            // The rain sound is used only when sound is on and the rain background is showing.
            if (m_nowRain)
            {
                SoundManager.Instance.PlayRain();
            }
            else
            {
                SoundManager.Instance.PauseRain();
            }
        }
        else
        {
            m_SoundImage.sprite = m_SoundOffSprites[0];
            m_SoundButton.spriteState = m_SoundOffState;
            GameDataManager.Instance.IsOpenSound = false;
            SoundManager.Instance.PauseBGM();
        }
    }

    public void SetDrew()
    {
        // The prods shake only while a reward is waiting and no reward animation is running; in
        // every other case they are paused. Called at cooldown expiry and when the drew panel
        // rewinds.
        if(m_brewReward && !m_brewing)
        {
            for (int i = 0; i < m_ProdTweener.Length; i++)
            {
                m_ProdTweener[i].PlayForward();
            }
        }
        else
        {
            for (int i = 0; i < m_ProdTweener.Length; i++)
            {
                m_ProdTweener[i].Pause();
            }
        }
        
    }
    private void GetSignReward()
    {
        for (int i = 0; i < m_ProdTweener.Length; i++)
        {
            m_ProdTweener[i].Pause();
        }
        // Range(0, 100) gives 0–99. That yields 1 gold for 0–59 (60%), 2 for 60–79 (20%), 3 for
        // 80–89 (10%), 4 for 90–96 (7%) and 5 for 97–99 (3%).
        int index = UnityEngine.Random.Range(0, 100);
        int rewardNum = 0;
        if (index < 60)
        {
            rewardNum = 1;
        }
        else if (index < 80)
        {
            rewardNum = 2;
        }
        else if(index < 90)
        {
            rewardNum = 3;
        }
        else if (index < 97)
        {
            rewardNum = 4;
        }
        else
        {
            rewardNum = 5;
        }
        GameDataManager.Instance.GoldCount += rewardNum;
        GameDataManager.Instance.LastSignTime = (long)GameDataManager.Instance.ServerTime.Value + (int)Time.realtimeSinceStartup;

        m_brewReward = false;
        // Starts a new cooldown that Update counts down from this moment.
        m_signLeaveTime = AppConst.SignCD + Time.realtimeSinceStartup;
        NoramlSign();
        // Schedules a local notification for when the new cooldown ends.
        NotificationManager.Instance.NotificationMessage(LanguageManager.Instance.GetText("2080"), LanguageManager.Instance.GetText("2081"), AppConst.SignCD, false);
        WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowRewardGold(rewardNum);
    }

    private void NoramlSign()
    {
        // Resets the tilt offset so the drewing tween starts from the base position.
        m_ProdsTrans.anchoredPosition = new Vector2(0, 0);
        m_DrewingTweener.PlayForward();
        m_ShakePhoneTweener.Pause();
        m_lastAcc = 0f;
        // Stops Update from reading the acceleration until the drewing tween is rewound through
        // Btn_DrewBack.
        m_readyToBrew = false;
        m_brewing = true;
    } 

    //===========================================按钮==================================================
    public void Btn_Start()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);
        Close();
        UIRoot.Instance.m_GameMask.enabled = true;
        GameManager.Instance.StartMission((MissionName)GameDataManager.Instance.GetMissionData(AppConst.LastSceneTag, 2));
        // Before the mission starts, the rain mask bounds switch from the width scale used in Init
        // to the height scale.
        if (UIRoot.Instance.m_MatchHeight)
        {
            m_RainMask.Init(-UIRoot.Instance.m_MatchHeightScale, UIRoot.Instance.m_MatchHeightScale, -1f, 1f);
        }
    }
    public void Btn_Extra()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);
        // Slides the extra panel in and the main buttons out together; Btn_ExtraBack reverses
        // both.
        m_ExtraTweener.PlayForward();
        m_ButtonTweener.PlayForward();
    }

    public void Btn_EnterExtra(int MissionIndex)
    {
        UIRoot.Instance.m_GameMask.enabled = false;
        // The button's integer argument is cast directly to MissionName.
        MissionManager.Instance.OpenMission((MissionName)MissionIndex, null);
        Close();
    }

    public void Btn_ExtraBack()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);
        m_ExtraTweener.PlayBackwards();
        m_ButtonTweener.PlayBackwards();
        // Returning from the extra panel re-checks for a pending unlock guide.
        ChargeUnLock();
    }

    public void Btn_Like()
    {
        Application.OpenURL(AppConst.LikeUrl);
        SoundManager.Instance.PlayEffect(SoundName.effect_button);
    }

    public void Btn_MoreGame()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);
        WindowManager.Instance.OpenWindow<Window_MoreGame>(WindowName.Window_MoreGame);
    }

    public void Btn_RemoveAd()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);
        WindowManager.Instance.OpenWindow<Window_Setting>(WindowName.Window_Setting).OpenAdRemove();
    }

    public void Btn_SoundClick()
    {
        // Toggle first, then ChargeSound applies the new state to the sprite, button and music.
        GameDataManager.Instance.IsOpenSound = !GameDataManager.Instance.IsOpenSound;
        ChargeSound();
        SoundManager.Instance.PlayEffect(SoundName.effect_button);
    }

    public void Btn_DrewClick()
    {
        // Swaps which image receives taps, so the next tap goes to Btn_DrewBack through
        // m_DrewBackTrigger.
        m_DrewImage.raycastTarget = false;
        m_DrewBackTrigger.raycastTarget = true;
        m_DrewTweener.PlayForward();
        m_ButtonTweener.PlayForward();
        // The panel still opens without a server time, but a connection-failed popup is shown
        // instead of the shake hint.
        if (GameDataManager.Instance.ServerTime == null)
        {
            WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowConnectionFailed();
        }
        else if(m_brewReward)
        {
            m_ShakePhoneTweener.PlayForward();
        }
    }

    public void Btn_DrewBack()
    {
        // Priority order: a running drewing tween snaps to its end in its current direction, then
        // a running panel tween does the same. A fully open, ready panel closes. Otherwise the
        // finished drewing tween plays back, and its rewind makes the panel ready again.
        if (m_DrewingTweener.IsPlaying())
        {
            if (m_DrewingTweener.IsBackwards())
            {
                m_DrewingTweener.Rewind(true);
            }
            else
            {
                m_DrewingTweener.Complete();
            }
        }
        else if (m_DrewTweener.IsPlaying())
        {
            if (m_DrewTweener.IsBackwards())
            {
                m_ShakePhoneTweener.Pause();
                m_DrewTweener.Rewind(true);
                m_ButtonTweener.Rewind(true);
            }
            else
            {
                // Snapping the panel open still shows the shake hint when a reward is waiting, as
                // the normal completion path would.
                if (m_brewReward)
                {
                    m_ShakePhoneTweener.PlayForward();
                }
                m_DrewTweener.Complete();
                m_ButtonTweener.Complete();
            }
        }
        else if (m_readyToBrew)
        {
            m_ShakePhoneTweener.Pause();
            m_DrewTweener.PlayBackwards();
            m_ButtonTweener.PlayBackwards();
            m_readyToBrew = false;
        }
        else
        {
            m_DrewingTweener.PlayBackwards();
        }
    }

    public void Btn_DeleteInfos()
    {
        // Language and sound preference are saved here and restored after the reset, so only
        // progress, bag and purchase data are lost.
        int language = GameDataManager.Instance.Language;
        bool openSound = GameDataManager.Instance.IsOpenSound;

        Window_Bag bagWindow = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        if (bagWindow != null)
        {
            bagWindow.Clear();
        }
        FileManager.DeleteFile(AppConst.MissionFile);
        FileManager.DeleteFile(AppConst.BagFile);
        FileManager.DeleteFile(AppConst.BagFile2);
        FileManager.DeleteFile(AppConst.PurchaseFile);
        FileManager.DeleteFile(AppConst.SettingFile);

        MissionManager.Instance.Clear();
        GameDataManager.Instance.m_MissionDic.Clear();
        GameDataManager.Instance.m_BagData.Clear();
        GameDataManager.Instance.m_PurchaseDic.Clear();
        // Reloads default settings after the settings file is deleted; the two lines after it then
        // overwrite the preserved values.
        GameDataManager.Instance.InitSettingData();
        GameDataManager.Instance.ChapterIndex = 1;

        GameDataManager.Instance.Language = language;
        GameDataManager.Instance.IsOpenSound = openSound;
        ChargeSound();
    }

    IEnumerator Flash()
    {
        // A random start delay of up to 5 s so the first lightning does not appear the moment the
        // window opens.
        yield return new WaitForSeconds(Random.Range(0f, 5f));
        while (true)
        {
            float flashtime = UnityEngine.Random.Range(0.1f, 1f);
            float cd = UnityEngine.Random.Range(0f, 20f);
            // The next gap (0–20 s) can be shorter than the fade (0.1–1 s), so any running fade is
            // killed before the image is reset to white.
            m_FlashImage.DOKill();
            m_FlashImage.color = Color.white;
            m_FlashImage.DOFade(0, flashtime);
            SoundManager.Instance.PlayEffect(SoundName.effect_flash);
            yield return new WaitForSeconds(cd);
        }
    }

    public void Btn_Privacy()
    {
        // Opens the privacy page in the system browser.
        Application.OpenURL("http://www.gamestudio.example/privacy.html");
    }
}

public class TipConsume
{
    /// <summary>
    /// Plain container holding a single public int array.
    /// </summary>
    public int[] m_TipConsume;
}
