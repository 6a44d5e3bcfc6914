/*
 * Runs the ending scene. On the first visit of an end run it fixes which ending the player earned
 * and then plays a three-step chat sequence. Open sets GameDataManager.m_EndIndex from the two
 * jigsaw-part flags, and only when it is still 0. ChargeChat advances the local step counter
 * m_EndIndex on each call and, on the third step, branches on the global ending index.
 * GameDataManager.m_IsEndTime and m_EndIndex stay set until Mission14.Btn_End clears them.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Mission12 : MissionBase
{
    public Image m_PaintImage;
    private RectTransform m_PaintTrans;
    /// <summary>
    /// A step counter local to this scene (0, 1, then 2+), separate from
    /// GameDataManager.m_EndIndex.
    /// </summary>
    private int m_EndIndex;

    public override void Init(MissionManager Manager, MissionName Name)
    {
        base.Init(Manager, Name);
        m_PaintTrans = m_PaintImage.rectTransform;
        // The shake moves only along x (strength 1, 0, 0) over 10 s and yoyos forever, kept paused
        // until Open restarts it.
        m_PaintTrans.DOShakeScale(10, new Vector3(1, 0, 0), 1, 180, true).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
    }

    public override void Open()
    {
        base.Open();
        m_PaintTrans.DORestart();
        SoundManager.Instance.PlayBGM(SoundName.bgm_endmemory);
        SoundManager.Instance.PauseRain();
        // The title card and the ending choice run only on the first Open of an end run, because
        // m_IsEndTime is set right after.
        if (!GameDataManager.Instance.m_IsEndTime)
        {
            m_ChargeChat = false;
            m_Common.ShowBlackScreen(SpriteTextId.Ch6);
            CoroutineManager.Instance.DelayStart(3f, (() => { m_Common.HideBlackScreen(false); m_ChargeChat = true; }));
            GameDataManager.Instance.m_IsEndTime = true;
            if (GameDataManager.Instance.m_EndIndex == 0)
            {
                bool has1 = GameDataManager.Instance.GetOpreationData("CompleteJigsaw1Part");
                bool has2 = GameDataManager.Instance.GetOpreationData("CompleteJigsaw2Part");
                // Example: both jigsaw parts done gives ending 3, exactly one gives 2, neither
                // gives 1.
                if (has1 && has2)
                {
                    GameDataManager.Instance.m_EndIndex = 3;
                }
                else if (has1 || has2)
                {
                    GameDataManager.Instance.m_EndIndex = 2;
                }
                else
                {
                    GameDataManager.Instance.m_EndIndex = 1;
                }
            }
        }
    }

    public override void Close()
    {
        base.Close();
        m_PaintTrans.DOPause();
    }

    public override void ChargeChat()
    {
        if (m_EndIndex == 0)
        {
            // Step 0 plays chat 32 and sets its finish callback to return to Mission2.
            m_Chat.StartChat("32", false);
            m_Chat.SetFinishCallBack(() => { GameManager.Instance.GoTo(MissionName.Mission2, false, null); });
            m_EndIndex++;
        }
        else if (m_EndIndex == 1)
        {
            m_Chat.StartChat("40", false);
            m_EndIndex++;
        }
        else
        {
            // Step 2 resets the counter to 0 before choosing by the global ending index.
            m_EndIndex = 0;
            if (GameDataManager.Instance.m_EndIndex == 1)
            {
                m_Chat.StartChat("41", false);
                m_Chat.SetFinishCallBack(() =>
                {
                    m_ChargeChat = false;
                    // Ending 1: after chat 41 the screen goes black for 1 s, then Mission14 loads.
                    m_Common.ShowBlackScreen(false);
                    CoroutineManager.Instance.DelayStart(1f, (() =>
                    {
                        m_Common.HideBlackScreen(true);
                        GameManager.Instance.GoTo(MissionName.Mission14, false, null);
                    }));
                });
            }
            else if (GameDataManager.Instance.m_EndIndex == 2)
            {
                m_Chat.StartChat("42", false);
                m_Chat.SetFinishCallBack(() =>
                {
                    m_ChargeChat = false;
                    m_Common.ShowBlackScreen(false);
                    CoroutineManager.Instance.DelayStart(1f, (() =>
                    {
                        m_Common.HideBlackScreen(true);
                        GameManager.Instance.GoTo(MissionName.Mission2, false, null);
                    }));
                });
            }
            else
            {
                m_Chat.StartChat("42", false);
                m_Chat.SetFinishCallBack(() =>
                {
                    m_ChargeChat = false;
                    m_Common.ShowBlackScreen(true);
                    m_Chat.StartChat("44", false);
                    m_Chat.SetFinishCallBack(() =>
                    {
                        m_Common.HideBlackScreen(true);
                        GameManager.Instance.GoTo(MissionName.Mission14, false, null);
                    });
                });
            }
        }
    }
}
