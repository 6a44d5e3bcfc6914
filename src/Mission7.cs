/*
 * Drives a scene's ambience and chapter flow from saved operation flags. Init builds a looping
 * pulse-and-fade sequence for each wave image. Open plays these sequences, Close pauses them, and
 * Open starts a coroutine that fires random white flashes with a sound. The first Open shows a
 * chapter black screen and holds back chats until it ends. ChargeChat walks a chain of chats and
 * flags and starts at most one chat per call. Btn_Fight picks an ending once the boss flag is set,
 * or earlier gates the boss fight on five bag items.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Mission7 : MissionBase
{
    public Image m_FlashImage;

    public Image[] m_FireImages;

    public Image[] m_WaveImages;
    /// <summary>
    /// Each sequence is created once in Init, paused, and kept alive with SetAutoKill(false), so
    /// Open and Close can resume and pause it again.
    /// </summary>
    private DG.Tweening.Sequence[] m_WaveTweeners;

    public Image m_MainHallTrigger;

    public Image m_MHMoveCursor;

    public RectTransform m_KeyTrans;

    public Panel7_Fight m_PanelFight;

    internal bool m_IsFight;

    public override void Init(MissionManager Manager, MissionName Name)
    {
        base.Init(Manager, Name);
        m_WaveTweeners = new DG.Tweening.Sequence[m_WaveImages.Length];
        for (int i = 0; i < m_WaveImages.Length; i++)
        {
            //持续放大缩小
            m_WaveTweeners[i] = DG.Tweening.DOTween.Sequence()
                .Append(m_WaveImages[i].rectTransform.DOScale(new Vector3(1, 1, 1), 0.2f))
                .Insert(0.25f, m_WaveImages[i].DOFade(0, 0.1f))
                .SetDelay(Random.Range(0, 0.5f))
                .SetAutoKill(false)
                .SetLoops(-1)
                .Pause();
        }
    }

    public override void Open()
    {
        base.Open();
        m_IsFight = false;
        for (int i = 0; i < m_WaveImages.Length; i++)
        {
            m_WaveTweeners[i].PlayForward();
        }
        SoundManager.Instance.PlayBGM(SoundName.bgm_realscene);
        SoundManager.Instance.PlayRain();
        StartCoroutine(Flash());
        // This runs only until the "WatchCh2" flag is saved. m_ChargeChat stays false for the
        // 3-second black screen, so chats wait until the chapter number and flag are stored.
        if (!GameDataManager.Instance.GetOpreationData("WatchCh2"))
        {
            m_ChargeChat = false;
            m_Common.ShowBlackScreen(SpriteTextId.Ch2);
            CoroutineManager.Instance.DelayStart(3f, () =>
            {
                GameDataManager.Instance.SaveMissionData("ScriptChapter", 2);
                GameDataManager.Instance.SaveOperationData("WatchCh2");
                m_Common.HideBlackScreen(false);
                m_ChargeChat = true;
            });
        }
    }


    public override void Close()
    {
        base.Close();
        for (int i = 0; i < m_WaveImages.Length; i++)
        {
            m_WaveTweeners[i].Pause();
        }
    }

    /// <summary>
    /// StartChat returning true means a chat began, and the method stops there. When a step's chat
    /// does not start, the chain moves to the next flag check. A missing flag halts the chain, and
    /// a later call resumes from the first step whose chat still starts.
    /// </summary>
    public override void ChargeChat()
    {
        //第2章游戏开始时的聊天
        if (m_Chat.StartChat("10"))
        {
            return;
        }

        if (!GameDataManager.Instance.GetOpreationData("WatchChat12"))
        {
            return;
        }
        //开始寻宝直至找到地图
        m_MainHallTrigger.raycastTarget = true;
        m_MHMoveCursor.Visiable();
        if (m_Chat.StartChat("13"))
        {
            return;
        }

        if (!GameDataManager.Instance.GetOpreationData("GetM11Map"))
        {
            return;
        }

        if (m_Chat.StartChat("26"))
        {
            return;
        }

        if (!GameDataManager.Instance.GetOpreationData("FightBoss"))
        {
            return;
        }
        // The finish callback registered here closes every panel and moves on to Mission13 once
        // chat "30" ends.
        if (m_Chat.StartChat("30"))
        {
            m_Chat.SetFinishCallBack(() =>
            {
                UIRoot.Instance.CloseAllPanel();
                GameManager.Instance.GoTo(MissionName.Mission13, true, null);
            });
            return;
        }

        if (m_Chat.StartChat("31"))
        {
            return;
        }
    }

    #region btn

    public void Btn_Fight()
    {
        // The ending index is the number of jigsaw flags set plus one: both give 3, one gives 2,
        // none gives 1. If the purchase for that ending is unlocked, an end-select window opens
        // instead of going straight to Mission12 with the index stored.
        if (GameDataManager.Instance.GetOpreationData("FightBoss"))
        {
            //スイッチの代わりにパズルを入れる
            bool tIfSwitch1 = GameDataManager.Instance.GetOpreationData("CompleteJigsaw1Part");
            bool tIfSwitch2 = GameDataManager.Instance.GetOpreationData("CompleteJigsaw2Part");
            if (tIfSwitch1 && tIfSwitch2)
            {
                if (GameDataManager.Instance.GetPurchaseInfo("UnlockEnd3"))
                {
                    WindowManager.Instance.OpenWindow<Window_EndSelect>(WindowName.Window_EndSelect);
                }
                else
                {
                    GameDataManager.Instance.m_EndIndex = 3;
                    GameManager.Instance.GoTo(MissionName.Mission12, false, null);
                }
            }
            //一つが起動していなかった場合
            else if (tIfSwitch1 || tIfSwitch2)
            {
                if (GameDataManager.Instance.GetPurchaseInfo("UnlockEnd2"))
                {
                    WindowManager.Instance.OpenWindow<Window_EndSelect>(WindowName.Window_EndSelect);
                }
                else
                {
                    GameDataManager.Instance.m_EndIndex = 2;
                    GameManager.Instance.GoTo(MissionName.Mission12, false, null);
                }
            }
            //両方が起動していなかった時
            else
            {
                if (GameDataManager.Instance.GetPurchaseInfo("UnlockEnd1"))
                {
                    WindowManager.Instance.OpenWindow<Window_EndSelect>(WindowName.Window_EndSelect);
                }
                else
                {
                    GameDataManager.Instance.m_EndIndex = 1;
                    GameManager.Instance.GoTo(MissionName.Mission12, false, null);
                }
            }

        }
        else if (GameDataManager.Instance.ChapterIndex >= 3)
        {
            // The boss fight needs all five spell items in the bag. The &= chain leaves the flag
            // true only if each Contains check succeeds.
            bool t_ifOpenBoss = true;
            t_ifOpenBoss &= GameDataManager.Instance.m_BagData.Contains("M5Spell1");
            t_ifOpenBoss &= GameDataManager.Instance.m_BagData.Contains("M5Spell2");
            t_ifOpenBoss &= GameDataManager.Instance.m_BagData.Contains("M5Spell3");
            t_ifOpenBoss &= GameDataManager.Instance.m_BagData.Contains("M5Spell4");
            t_ifOpenBoss &= GameDataManager.Instance.m_BagData.Contains("M5Spell5");
            if (t_ifOpenBoss)
            {
                // The callbacks are nested so that chat "29" starts after "28" ends, and the fight
                // panel opens only after "29" ends.
                m_Chat.StartChat("28", false);
                m_Chat.SetFinishCallBack(() =>
                {
                    m_Chat.StartChat("29", false);
                    m_Chat.SetFinishCallBack(() =>
                    {
                        m_PanelFight.Btn_Open();
                    });
                });
            }
            else
            {
                //从早期的主大厅引入聊天
                if (m_Chat.StartChat("27"))
                {
                    m_Chat.SetFinishCallBack(() =>
                    {
                        GameManager.Instance.EnterChapter4();
                    });
                }
                else
                {
                    m_Chat.StartChat("47", false);
                }
            }
        }
    }

    #endregion

    #region M6 房间

    /// <summary>
    /// 预先打开m6房间
    /// </summary>
    public void PreOpenM6Room()
    {
        // The key slides to x 93 over one second, and only after that tilts 60 degrees about the X
        // axis over half a second.
        m_KeyTrans.DOAnchorPosX(93f, 1).OnComplete(() =>
        {
            m_KeyTrans.DORotate(new Vector3(60f, 0, 0), 0.5f);
        });
    }

    #endregion


    #region 蓝光

    //闪光
    private IEnumerator Flash()
    {
        // The first flash waits a random 0 to 20 seconds. After that, each cycle uses a fade of
        // 0.1 to 1 second and a cooldown of 0 to 20 seconds.
        yield return new WaitForSeconds(Random.Range(0, 20f));
        while (true)
        {
            float flashtime = Random.Range(0.1f, 1.0f);
            float cd = Random.Range(0, 20.0f);
            // The cooldown can be shorter than the fade. DOKill stops a fade still running before
            // the image resets to opaque white. For example, with a fade of 0.8 and a cooldown of
            // 0.3, the next flash cuts the old fade short.
            m_FlashImage.DOKill();
            m_FlashImage.color = Color.white;
            m_FlashImage.DOFade(0, flashtime);
            SoundManager.Instance.PlayEffect(SoundName.effect_flash);
            yield return new WaitForSeconds(cd);
        }

    }



    #endregion
}
