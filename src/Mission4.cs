/*
 * Drives one mission scene: two looping idle animations, music chosen by chapter, an end-time
 * chat, and the hand position tied to the candle. Init builds the tweens paused, Open plays them,
 * and Close pauses them and hides m_MemoryGo.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class Mission4 : MissionBase
{
    public RectTransform m_BirdTrans;
    public RectTransform m_HandTrans;

    public RectTransform m_ButterFlyTrans;
    private Sequence m_BirdTweener;

    public GameObject m_MemoryGo;

    public override void Init(MissionManager Manager, MissionName Name)
    {
        base.Init(Manager, Name);
        // Paused with auto-kill off so Open and Close can resume and pause the same tween each
        // time.
        m_ButterFlyTrans.DOShakePosition(10f, 5f, 1, 90, false, true).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
        // One loop: a 2 s move with a rotation to 35 degrees from 0.5 s, a rotation to -35 from 2
        // s to 2.5 s, a second move from 2 s to 4 s, then a wait. Random.Range with ints gives 6
        // to 9. It is drawn once here, so every loop waits the same time.
        m_BirdTweener = DOTween.Sequence().Append(m_BirdTrans.DOAnchorPos(new Vector2(445, 155), 2).SetEase(Ease.Linear)).Insert(0.5f, m_BirdTrans.DORotate(new Vector3(0, 0, 35), 1f))
            .Append(m_BirdTrans.DORotate(new Vector3(0, 0, -35), 0.5f)).Insert(2f, m_BirdTrans.DOAnchorPos(new Vector2(660, 105), 2)).AppendInterval(UnityEngine.Random.Range(6, 10))
            .SetLoops(-1, LoopType.Restart).SetAutoKill(false).Pause();
    }

    public override void Open()
    {
        base.Open();
        m_ButterFlyTrans.DOPlayForward();
        m_BirdTweener.PlayForward();
        if (m_ChapterIndex < 4)
        {
            SoundManager.Instance.PlayBGM(SoundName.bgm_dreamscene);
        }
        else
        {
            SoundManager.Instance.PlayBGM(SoundName.bgm_realscene);
        }

        SoundManager.Instance.PauseRain();
    }

    public override void Close()
    {
        base.Close();
        m_ButterFlyTrans.DOPause();
        m_BirdTweener.Pause();

        m_MemoryGo.SetActive(false);
    }

    public override void InitOperation()
    {
        base.InitOperation();
        if (GameDataManager.Instance.GetOpreationData("SetM5Candle"))
        {
            // Matches where SetM5Candle's tween ends, so a reload shows the hand where the
            // animation left it.
            m_HandTrans.anchoredPosition = new Vector2(m_HandTrans.anchoredPosition.x, -120);
        }
    }

    public override void ChargeChat()
    {
        if (GameDataManager.Instance.m_IsEndTime)
        {
            m_MemoryGo.SetActive(true);
            m_Chat.StartChat("34", false);
            // The move to Mission3 waits for this chat to finish.
            m_Chat.SetFinishCallBack(() =>
            {
                GameManager.Instance.GoTo(MissionName.Mission3);
            });
        }
    }

    public void SetM5Candle()
    {
        m_HandTrans.DOAnchorPosY(-120, 1);
    }
}
