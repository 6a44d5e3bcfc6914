/*
 * Drives the first mission scene. Init builds looping ambient tweens and pauses them, Open plays
 * them and Close pauses them. While m_ChargeChat is true, every frame runs two checkers.
 * ChargeChat follows the saved story flags and starts the first chat that applies, switching
 * music, black screens and panels. ChargeGuide walks the tutorial steps in order, opening the
 * needed panel or popup and placing the guide's click target. Each checker returns after the first
 * step it acts on, so later steps wait until earlier flags are saved.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Mission1 : MissionBase
{
    public Image m_ForeTrigger;

    public Image m_LightMainImage, m_LightBedImage;

    public Image m_FGMoveCursor;
    public Image m_DoorOpenImage;
    public Image m_PenImage;
    public Image m_RealBg;

    public RectTransform m_LaternTrans,
                        m_LeaveTrans,
                        m_ModTrans,
                        m_ButterFlyTrans;

    public PanelBase m_PanelBed;
    public PopBase m_PopVase, m_PopBoombo, m_PopTable;

    /// <summary>
    /// Shown only for the final chat 36 and hidden again on Close.
    /// </summary>
    public GameObject m_MainMemoeyGo;

    public override void Init(MissionManager Manager, MissionName Name)
    {
        base.Init(Manager, Name);
        // SetAutoKill(false) with Pause keeps each looping tween alive, so Open and Close can
        // resume and pause it through its target.
        m_ButterFlyTrans.DOShakePosition(10, 5, 1).SetEase(Ease.Linear).SetLoops(-1,LoopType.Yoyo).SetAutoKill(false).Pause();

        // The lantern swings to 3 degrees over 3 s and back, forever.
        m_LaternTrans.DORotate(new Vector3(0,0,3), 3).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
        m_LeaveTrans.DOShakeRotation(2, 8, 0).SetAutoKill(false).SetLoops(-1, LoopType.Yoyo).Pause();

        m_LightMainImage.DOFade(0.8f,5).SetEase(Ease.InOutBounce).SetLoops(-1,LoopType.Yoyo).SetAutoKill(false).Pause();
        m_LightBedImage.DOFade(0.8f, 10).SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
        
        // When the paint was drawn in an earlier session, this restores the state that
        // DrawM1Paint's delayed step sets: the trigger is clickable and the cursor and open door
        // are visible.
        if (GameDataManager.Instance.GetOpreationData("DrawM1Paint"))
        {
            m_ForeTrigger.raycastTarget=true;
            m_FGMoveCursor.GetComponent<Image>().Visiable();
            m_DoorOpenImage.Visiable();
        }
    }

    public override void Open()
    {
        base.Open();
        m_ButterFlyTrans.DOPlayForward();
        m_LaternTrans.DOPlayForward();
        m_LeaveTrans.DOPlayForward();
        m_LightMainImage.DOPlayForward();
        m_LightBedImage.DOPlayForward();
        
        SoundManager.Instance.PauseRain();
        // The chapter 3 title card appears once, after chat 16 and before WatchCh3 is saved.
        // m_ChargeChat stays false during the 3 s black screen, so neither checker runs until the
        // flags are saved and the screen is hidden.
        if (!GameDataManager.Instance.GetOpreationData("WatchCh3"))
        {
            if (GameDataManager.Instance.GetOpreationData("WatchChat16"))
            {
                m_ChargeChat = false;
                m_Common.ShowBlackScreen(SpriteTextId.Ch3);
                CoroutineManager.Instance.DelayStart(3f, () =>
                {
                    GameDataManager.Instance.SaveMissionData("ScriptChapter", 3);
                    GameDataManager.Instance.SaveOperationData("WatchCh3");
                    m_Common.HideBlackScreen(false);
                    m_ChargeChat = true;
                });
            }
        }
    }

    public override void Close()
    {
        base.Close();
        m_ButterFlyTrans.DOPause();
        m_MainMemoeyGo.SetActive(false);

        m_LaternTrans.DOPause();
        m_LeaveTrans.DOPause();
        m_LightMainImage.DOPause();
        m_LightBedImage.DOPause();
        
    }

    protected override void Update()
    {
        // The flag is tested twice because ChargeChat may clear it, which then skips ChargeGuide
        // in that same frame.
        if (m_ChargeChat)
        {
            ChargeChat();
        }

        if (m_ChargeChat)
        {
            ChargeGuide();
        }
    }

    /// <summary>
    /// Runs every frame, so each branch returns once it acts. The order of the checks is the story
    /// order, and a later check is reached only when the earlier ones neither started a chat nor
    /// blocked.
    /// </summary>
    public override void ChargeChat()
    {
        if (m_Chat.StartChat("3", true))
        {
            SoundManager.Instance.PlayBGM(SoundName.bgm_stardream);
            m_Common.ShowBlackScreen(true);
            return;
        }

        // Chapters below 4 use the dream music, and chapter 4 and above use the real-scene music.
        if (m_ChapterIndex < 4)
        {
            SoundManager.Instance.PlayBGM(SoundName.bgm_dreamscene);
        }
        else
        {
            SoundManager.Instance.PlayBGM(SoundName.bgm_realscene);
        }

        // Chat 4 leaves the screen uncovered and opens the bed panel behind it.
        if (m_Chat.StartChat("4", true))
        {
            m_Common.ShowBlackScreen(true);
            m_Common.HideBlackScreen(false);
            m_PanelBed.Btn_Open();
            return;
        }

        // Chat 45 is tried only while the bed panel is closed.
        if (!m_PanelBed.gameObject.activeInHierarchy)
        {
            if (m_Chat.StartChat("45", true))
                return;
        }

        // Nothing later in the story applies until the paint has been drawn.
        if (!GameDataManager.Instance.GetOpreationData("DrawM1Paint"))
        {
            return;
        }

        if (!GameDataManager.Instance.GetOpreationData("WatchChat5"))
        {
            // Clearing the flag keeps later frames from scheduling the delay again. After 1 s the
            // real background is shown and the camera shakes for 0.25 s out and back. It is then
            // hidden and chat 5 starts.
            m_ChargeChat = false;
            CoroutineManager.Instance.DelayStart(1f, () =>
            {
                m_RealBg.enabled = m_RealBg.raycastTarget = true;
                Camera.main.DOShakePosition(0.25f, 5, 100, 90, false).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
                {
                    m_RealBg.enabled = m_RealBg.raycastTarget = false;
                    m_Chat.StartChat("5", true);
                });
            });

            return;
        }

        if (!GameDataManager.Instance.GetOpreationData("WatchChat7"))
        {
            // Chat 7 needs all three items. If any is missing the method still returns, so later
            // steps wait.
            bool canChat = true;
            canChat &= GameDataManager.Instance.GetOpreationData("GetM2YanTai");
            canChat &= GameDataManager.Instance.GetOpreationData("GetM1XuanPaper");
            canChat &= GameDataManager.Instance.GetOpreationData("GetM3InkStick");
            if (canChat)
            {
                m_Chat.StartChat("7", true);
            }

            return;
        }

        if (!GameDataManager.Instance.GetOpreationData("WatchChat17"))
        {
            return;
        }

        // After chat 18 starts, the bed panel opens. The mail window is chained to the chat's end
        // only when a server time is known and IsShowAd is true.
        if (m_Chat.StartChat("18", true))
        {
            m_PanelBed.Btn_Open();
            if (GameDataManager.Instance.ServerTime != null && GameDataManager.Instance.IsShowAd)
            {
                m_Chat.SetFinishCallBack(() =>
                {
                    WindowManager.Instance.OpenWindow<Window_Mail>(WindowName.Window_Mail);
                });
            }

            return;
        }

        // The last step needs the end-time flag. It shows the memory object and plays chat 36,
        // then moves to Mission5.
        if (!GameDataManager.Instance.m_IsEndTime)
        {
            return;
        }

        m_MainMemoeyGo.SetActive(true);
        m_Chat.StartChat("36",false);
        m_Chat.SetFinishCallBack(() =>
        {
            GameManager.Instance.GoTo(MissionName.Mission5, false, null);
        });
    }

    /// <summary>
    /// Starts only after chat 4. Each step checks its GuideN flag and, when it is unset, opens what
    /// the step needs, places the guide with that same name and returns. Steps with two clicks test
    /// the later flag and start the second InitClick from the first one's callback, as with 10/11,
    /// 12/13 and 15/16.
    /// </summary>
    public void ChargeGuide()
    {
        if (!GameDataManager.Instance.GetOpreationData("WatchChat4"))
        {
            return;
        }

        if (!GameDataManager.Instance.GetPurchaseInfo("Guide1"))
        {
            // Btn_Open is called only when the panel is not already active, which avoids reopening
            // it on later frames.
            if (!m_PanelBed.gameObject.activeInHierarchy)
            {
                m_PanelBed.Btn_Open();
            }

            m_Chat.StartChat("54",false);
            m_Chat.SetFinishCallBack(() =>
            {
                UIRoot.Instance.m_Guide.InitClick(new Vector2(-332f, 150), 51f, "Guide1", null, 0);
            });

            return;
        }

        if (!GameDataManager.Instance.GetPurchaseInfo("Guide2"))
        {
            if (!m_PanelBed.gameObject.activeInHierarchy)
            {
                m_PanelBed.Btn_Open();
            }

            if (!m_PopVase.gameObject.activeInHierarchy)
            {
                m_PopVase.Btn_Open();
            }

            UIRoot.Instance.m_Guide.InitClick(new Vector2(-128f, 15), 50f, "Guide2", null, 0);

            return;
        }

        if (!GameDataManager.Instance.GetPurchaseInfo("Guide3"))
        {
            if (!m_PanelBed.gameObject.activeInHierarchy)
            {
                m_PanelBed.Btn_Open();
            }

            if (!m_PopVase.gameObject.activeInHierarchy)
            {
                m_PopVase.Btn_Open();
            }

            m_Chat.StartChat("55",false);
            m_Chat.SetFinishCallBack(() =>
            {
                UIRoot.Instance.m_Guide.InitClick(new Vector2(350f, 0), 100f, "Guide3", null, 0);
            });

            return;
        }

        if (!GameDataManager.Instance.GetPurchaseInfo("Guide4"))
        {
            if (!m_PanelBed.gameObject.activeInHierarchy)
            {
                m_PanelBed.Btn_Open();
            }

            m_Chat.StartChat("56",false);
            m_Chat.SetFinishCallBack(() =>
            {
                UIRoot.Instance.m_Guide.InitClick(new Vector2(-518f, 0), 50f, "Guide4", null, 0);
            });

            return;
        }

        // Guides 5 onward wait for chat 45.
        if (!GameDataManager.Instance.GetOpreationData("WatchChat45"))
        {
            return;
        }

        if (!GameDataManager.Instance.GetPurchaseInfo("Guide5"))
        {
            UIRoot.Instance.m_Guide.InitClick(new Vector2(-353f, -26.5f), 36f, "Guide5", null, 0);

            return;
        }

        if (!GameDataManager.Instance.GetPurchaseInfo("Guide6"))
        {
            if (!m_PopBoombo.gameObject.activeInHierarchy)
            {
                m_PopBoombo.Btn_Open();
            }

            UIRoot.Instance.m_Guide.InitClick(new Vector2(-166f, -71f), 39f, "Guide6", null, 0);

            return;
        }

        if (!GameDataManager.Instance.GetPurchaseInfo("Guide7"))
        {
            if (!m_PopBoombo.gameObject.activeInHierarchy)
            {
                m_PopBoombo.Btn_Open();
            }

            UIRoot.Instance.m_Guide.InitClick(new Vector2(-465f, 0), 100f, "Guide7", null, 0);

            return;
        }

        if (!GameDataManager.Instance.GetPurchaseInfo("Guide8"))
        {
            UIRoot.Instance.m_Guide.InitClick(new Vector2(-335f, -130), 70f, "Guide8", null, 0);

            return;
        }

        if (!GameDataManager.Instance.GetPurchaseInfo("Guide9"))
        {
            if (!m_PopTable.gameObject.activeInHierarchy)
            {
                m_PopTable.Btn_Open();
            }

            UIRoot.Instance.m_Guide.InitClick(new Vector2(-280f, 133f), 60f, "Guide9", null, 0);

            return;
        }

        if (!GameDataManager.Instance.GetPurchaseInfo("Guide11"))
        {
            if (!m_PopTable.gameObject.activeInHierarchy)
            {
                m_PopTable.Btn_Open();
            }

            m_Chat.StartChat("57",false);
            m_Chat.SetFinishCallBack(() =>
            {
                UIRoot.Instance.m_Guide.InitClick(new Vector2(505f, -32), 42f, "Guide10", () =>
               {
                   UIRoot.Instance.m_Guide.InitClick(new Vector2(-150f, 96), 85f, "Guide11", null, 0);
               }, 0);
            });

            return;
        }

        if (!GameDataManager.Instance.GetPurchaseInfo("Guide13"))
        {
            if (!m_PopTable.gameObject.activeInHierarchy)
            {
                m_PopTable.Btn_Open();
            }

            UIRoot.Instance.m_Guide.InitClick(new Vector2(505f, 83F), 42f, "Guide12", () =>
            {
                UIRoot.Instance.m_Guide.InitClick(new Vector2(-112, 114f), 33f, "Guide13", null, 0);
            }, 0);

            return;
        }

        if (!GameDataManager.Instance.GetPurchaseInfo("Guide14"))
        {
            m_Chat.StartChat("58",false);
            m_Chat.SetFinishCallBack(() =>
            {
                UIRoot.Instance.m_Guide.InitClick(new Vector2(-503.5f, 220f), 30f, "Guide14", null, 0);
            });

            return;
        }

        if (!GameDataManager.Instance.GetPurchaseInfo("Guide16"))
        {
            WindowManager.Instance.OpenWindow<Window_Tips>(WindowName.Window_Tips);
            UIRoot.Instance.m_Guide.InitClick(new Vector2(-448, 50f), 80f, "Guide15", () =>
            {
                UIRoot.Instance.m_Guide.InitClick(new Vector2(-150f, -160f), 39f, "Guide16", null, 0);
            },0);

            return;
        }

        if (!GameDataManager.Instance.GetPurchaseInfo("Guide17"))
        {
            // Guide 17 opens tip 0 and uses guide type 1, centred with a 250 radius. It then
            // replaces the finger animation with its own loop.
            Window_Tips tips = WindowManager.Instance.OpenWindow<Window_Tips>(WindowName.Window_Tips);
            tips.OpenTip(0);
            UIRoot.Instance.m_Guide.InitClick(Vector2.zero, 250f, "Guide17",null,guideType:1);
            // Finishing and killing the finger's current tweens first keeps them from fighting the
            // new loop.
            UIRoot.Instance.m_Guide.m_FingerTrans.DOComplete();
            UIRoot.Instance.m_Guide.m_FingerTrans.DOKill();
            // Each 1 s loop moves the finger up to y 200 while fading it out over the second half,
            // then restarts.
            UIRoot.Instance.m_Guide.m_Tweener= DOTween.Sequence().Append(UIRoot.Instance.m_Guide.m_FingerTrans.DOAnchorPosY(200, 1))
                .Insert(0.5f, UIRoot.Instance.m_Guide.m_FingerImage.DOFade(0, 0.5f)).SetLoops(-1, LoopType.Restart);
            return;
        }

        if (!GameDataManager.Instance.GetPurchaseInfo("Guide18"))
        {
            // Final step; it points at the same spot as Guide14.
            UIRoot.Instance.m_Guide.InitClick(new Vector2(-503.5f,220), 30, "Guide18", null, 0);
            
        }
        
    }

    /// <summary>
    /// The pen turns opaque, slides to (-121, 132) in 0.5 s and fades over the next 0.5 s. At 1 s
    /// the popups close and the foreground trigger, cursor and open door appear, which is the state
    /// Init restores from the DrawM1Paint flag.
    /// </summary>
    public void DrawM1Paint()
    {
        m_PenImage.color = Color.white;
        m_PenImage.rectTransform.DOAnchorPos(new Vector2(-121, 132), 0.5f).OnComplete(() =>
        {
            m_PenImage.DOFade(0, 0.5f);
        });

        CoroutineManager.Instance.DelayStart(1f, () =>
        {
            UIRoot.Instance.CloseAllPop();
            m_ForeTrigger.raycastTarget = true;
            m_FGMoveCursor.GetComponent<Image>().Show();
            m_DoorOpenImage.Show();
        });
    }

    public void SetM1Vase()
    {
        // Gives the vase a short shake of 8 units over 1 s with 5 vibrations.
        m_ModTrans.DOPunchAnchorPos(new Vector2(8, 8), 1, 5);
    }
}
