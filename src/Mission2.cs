/*
 * Drives an ambient scene: Init creates looping tweens for a butterfly, a swaying leaf, a pulsing
 * light and a row of birds, which Open plays and Close pauses, so Init must run first because it
 * allocates m_BirdSequence. Open also picks background music and may play one-time black-screen
 * intros, clearing the inherited m_ChargeChat flag until each intro's delayed callback sets it
 * again. ChargeChat walks an ordered chain of saved-progress checks, starts the first chat that
 * applies and hooks its finish callback to a scene change. The remaining public methods play short
 * animations for item interactions, or remove an item from the bag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Mission2 : MissionBase
{
    public Image m_LightImage;
    public Image m_PenImage;

    public RectTransform[] m_BirdTrans;

    public RectTransform m_SinkLeaveTrans;

    public RectTransform m_YanTaiTrans;
    public RectTransform m_InkStickTrans;

    public RectTransform m_MillRotateTrans;
    public RectTransform m_MillHandleTrans;
    public RectTransform m_MillHoleTrans;

    public RectTransform m_ButterFlyTrans;

    public GameObject m_MemoryBg;

    public PlayFrameBySprites m_MillRotate;

    private Sequence[] m_BirdSequence;

    /// <summary>
    /// Cycles 0, 1, 2 through the end-time chats in ChargeChat; it is not saved, so a fresh
    /// instance starts again at 0.
    /// </summary>
    private int m_EndIndex;
    public override void Init(MissionManager Manager, MissionName Name)
    {
        base.Init(Manager, Name);

        // Each ambient tween loops forever, uses SetAutoKill(false) so it survives being paused,
        // and is paused at once; Open resumes it through the DOPlayForward shortcut on the same
        // target.
        m_ButterFlyTrans.DOShakePosition(10f, 10f, 1, 90f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
        m_SinkLeaveTrans.DORotate(new Vector3(0, 0, 5), 3f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();

        m_BirdSequence = new Sequence[m_BirdTrans.Length];
        for (int i = 0; i < m_BirdTrans.Length; i++)
        {
            // The integer Random.Range excludes its maximum, so each bird flies to x 540 at a y of
            // 162 to 235 over 5 to 9 seconds, rests 5 to 9 seconds and first starts after a 1 to 4
            // second delay; Restart looping snaps it back to its start on every cycle.
            m_BirdSequence[i] = DOTween.Sequence().Append(m_BirdTrans[i].DOAnchorPos(new Vector2(540, Random.Range(162, 236)), Random.Range(5, 10)))
                .AppendInterval(Random.Range(5, 10)).SetDelay(Random.Range(1, 5)).SetAutoKill(false).SetLoops(-1, LoopType.Restart);
        }

        m_LightImage.DOFade(0.8f, 10f).SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
    }

    public override void Open()
    {
        base.Open();

        m_ButterFlyTrans.DOPlayForward();
        m_SinkLeaveTrans.DOPlayForward();
        m_LightImage.DOPlayForward();
        for (int i = 0; i < m_BirdTrans.Length; i++)
        {
            m_BirdSequence[i].PlayForward();
        }

        // m_ChapterIndex comes from MissionBase; values below 4 get the dream track, others the
        // real-scene track, and the intro blocks below may replace either.
        if (m_ChapterIndex < 4)
        {
            SoundManager.Instance.PlayBGM(SoundName.bgm_dreamscene);
        }
        else
        {
            SoundManager.Instance.PlayBGM(SoundName.bgm_realscene);
        }
        SoundManager.Instance.PauseRain();

        // First-visit intro: the "2044" title shows, fades over 2 s after a 2 s delay, then the
        // chapter card stays for 3 s. WatchCh1 and chapter 1 are saved only in the last callback,
        // so leaving earlier replays the intro next time.
        if (!GameDataManager.Instance.GetOpreationData(OpreationName.WatchCh1))
        {
            m_ChargeChat = false;
            SoundManager.Instance.PlayBGM(SoundName.bgm_stardream);
            m_Common.ShowBlackScreen("2044", delegate
            {
                m_Common.m_TitleText.DOFade(0, 2f).SetDelay(2).OnComplete(delegate
                {
                    m_Common.m_TitleText.enabled = false;
                    m_Common.ShowBlackScreen(SpriteTextId.Ch1);
                    CoroutineManager.Instance.DelayStart(3f, delegate
                    {
                        GameDataManager.Instance.SaveMissionData(MissionMapName.ScriptChapter, 1);
                        GameDataManager.Instance.SaveOperationData(OpreationName.WatchCh1);
                        m_Common.HideBlackScreen(false);
                        m_ChargeChat = true;
                    });
                });
            });
        }

        // Checked on its own rather than as an else, so it can run in the same Open as the intro
        // above; it shows the meeting memory once, only after chat 15 has been watched.
        if (!GameDataManager.Instance.GetOpreationData(OpreationName.WatchMeet) && GameDataManager.Instance.GetOpreationData(OpreationName.WatchChat15))
        {
            m_ChargeChat = false;
            m_MemoryBg.SetActive(true);
            SoundManager.Instance.PlayBGM(SoundName.bgm_normalmemory);
            m_Common.ShowBlackScreen(SpriteTextId.Meet);
            CoroutineManager.Instance.DelayStart(3f, delegate
            {
                GameDataManager.Instance.SaveOperationData(OpreationName.WatchMeet);
                m_Common.HideBlackScreen(false);
                m_ChargeChat = true;
            });
        }
    }

    public override void Close()
    {
        base.Close();

        m_ButterFlyTrans.DOPause();
        // Hides the memory background, which the intro and several chats in ChargeChat turn on, so
        // it never carries over into the next Open.
        m_MemoryBg.SetActive(false);
        m_SinkLeaveTrans.DOPause();
        m_LightImage.DOPause();
        for (int i = 0; i < m_BirdTrans.Length; i++)
        {
            m_BirdSequence[i].Pause();
        }
    }

    /// <summary>
    /// StartChat is called inside the conditions, so each test both checks and starts a chat; the
    /// branches are tried strictly in order, and an empty branch that matches still blocks every
    /// later one. For example, until DrawM2Paint is saved no branch after it can start.
    /// </summary>
    public override void ChargeChat()
    {
        if (m_Chat.StartChat("2", true))
        {
            SoundManager.Instance.PlayBGM(SoundName.bgm_stardream);
            m_MemoryBg.SetActive(true);
            m_Chat.SetFinishCallBack(delegate
            {
                GameManager.Instance.GoTo(MissionName.Mission1, true, null);
            });
        }
        else if (m_Chat.StartChat("6", true))
        {

        }

        else if (!GameDataManager.Instance.GetOpreationData(OpreationName.WatchChat7))
        {
            // Chat 7 starts only once all three collected-item flags are saved; until then this
            // branch matches but does nothing.
            bool charge = true;
            charge &= GameDataManager.Instance.GetOpreationData(OpreationName.GetM2YanTai);
            charge &= GameDataManager.Instance.GetOpreationData(OpreationName.GetM1XuanPaper);
            charge &= GameDataManager.Instance.GetOpreationData(OpreationName.GetM3InkStick);
            if (charge)
            {
                m_Chat.StartChat("7", true);
            }
        }
        else if (!GameDataManager.Instance.GetOpreationData(OpreationName.DrawM2Paint))
        {
        }
        else if (!GameDataManager.Instance.GetOpreationData(OpreationName.WatchChat9))
        {
            // m_ChargeChat is cleared before the 1 s delay, and this branch never sets it back;
            // pops are closed before chat 9 opens, and its end leads into chapter 2.
            m_ChargeChat = false;
            CoroutineManager.Instance.DelayStart(1f, delegate
            {
                UIRoot.Instance.CloseAllPop();
                m_Chat.StartChat("9", true);
                m_Chat.SetFinishCallBack(delegate
                {
                    SoundManager.Instance.PlayEffect(SoundName.effect_mandown);
                    GameManager.Instance.EnterChapter2();
                });

            });
        }
        else if (m_Chat.StartChat("17", true))
        {
            m_MemoryBg.SetActive(true);
            SoundManager.Instance.PlayBGM(SoundName.bgm_normalmemory);
            m_Chat.SetFinishCallBack(delegate
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_mandown);
                GameManager.Instance.GoTo(MissionName.Mission1, true, null);
            });
        }
        else if (m_Chat.StartChat("19", true))
        {

        }
        else if (m_Chat.StartChat("20", true))
        {
            m_Chat.SetFinishCallBack(delegate
            {
                GameManager.Instance.EnterChapter3();
            });
        }
        else if (GameDataManager.Instance.m_IsEndTime)
        {
            // With GameDataManager's m_EndIndex at 2, visits play chats 33, 39, 43, 33 and so on;
            // with any other value they alternate 33, 39, 33. Chat 43 alone hides the memory
            // background and fades through black before going to Mission14.
            if (m_EndIndex == 0)
            {
                m_MemoryBg.SetActive(true);
                m_Chat.StartChat("33", false);
                m_Chat.SetFinishCallBack(delegate
                {
                    GameManager.Instance.GoTo(MissionName.Mission4, false, null);
                });
                m_EndIndex++;
            }
            else if (m_EndIndex == 1)
            {
                m_MemoryBg.SetActive(true);
                m_Chat.StartChat("39", false);
                m_Chat.SetFinishCallBack(delegate
                {
                    GameManager.Instance.GoTo(MissionName.Mission12, false, null);
                });
                if (GameDataManager.Instance.m_EndIndex == 2)
                {
                    m_EndIndex++;
                }
                else
                {
                    m_EndIndex = 0;
                }
            }
            else
            {
                m_MemoryBg.SetActive(false);
                m_Chat.StartChat("43", false);
                m_Chat.SetFinishCallBack(delegate
                {
                    m_ChargeChat = false;
                    m_Common.ShowBlackScreen(false);
                    CoroutineManager.Instance.DelayStart(1f, delegate
                    {
                        m_Common.HideBlackScreen(true);
                        GameManager.Instance.GoTo(MissionName.Mission14, false, null);
                    });
                });
                m_EndIndex = 0;
            }
        }
    }

    public void CleanM1YanTai()
    {
        // Punches the inkstone transform by (50, 20) for 1 s with 10 vibrations as visual
        // feedback.
        m_YanTaiTrans.DOPunchAnchorPos(new Vector2(50, 20), 1, 10, 1, false);
    }

    public void SetM3InkStick()
    {
        m_InkStickTrans.DOPunchAnchorPos(new Vector2(5, 5), 1, 5, 1, false);
    }

    public void DrawM2Paint()
    {
        // Full white makes the pen visible before it slides to (134, 53) in 0.5 s and then fades
        // out over another 0.5 s.
        m_PenImage.color = Color.white;
        m_PenImage.rectTransform.DOAnchorPos(new Vector2(134, 53), 0.5f).OnComplete(delegate
        {
            m_PenImage.DOFade(0, 0.5f);
        });
    }

    public void GetM2Key()
    {
        // Despite the method name, its only effect is deleting "M3Broom" from the bag window.
        WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).DeleteItem("M3Broom");
    }

    public void PreMillM2BeanPowder()
    {
        m_MillRotate.Play();
        // LocalAxisAdd turns the mill two full turns clockwise (-720) over 3 s; the sprite
        // animation runs only while this tween plays.
        m_MillRotateTrans.DORotate(new Vector3(0, 0, -720), 3, RotateMode.LocalAxisAdd).SetEase(Ease.InOutCirc).OnComplete(delegate
        {
            m_MillRotate.Stop();
        }).OnUpdate(delegate
        {
            // eulerAngles gives z from 0 to 360, so negating it mirrors the turn: a world z of 300
            // (that is, -60) becomes -300, which equals +60. Handle and hole therefore both spin
            // opposite to the mill.
            Vector3 rot = m_MillRotateTrans.rotation.eulerAngles;
            rot.z *= -1;
            Quaternion rotation = Quaternion.Euler(rot.x, rot.y, rot.z);
            m_MillHandleTrans.localRotation = m_MillHoleTrans.localRotation = rotation;
        });
    }
}
