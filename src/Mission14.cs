/*
 * Shows the earned ending: one background and verse chosen by GameDataManager.m_EndIndex, with a
 * click trigger enabled only after the verse fades in. Btn_End then clears the end-run state and
 * returns to the start screen.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Mission14 : MissionBase
{
    public Image m_Trigger;
    public Image[] m_EndBgs;
    public Image[] m_EndVerses;

    public override void Open()
    {
        base.Open();
        GameDataManager.Instance.SaveMissionData("ScriptChapter", 7);
        SoundManager.Instance.PauseRain();
        m_Trigger.raycastTarget = false;

        // The loop uses m_EndBgs.Length for both arrays, so m_EndVerses needs at least as many
        // elements.
        for (int i = 0; i < m_EndBgs.Length; i++)
        {
            m_EndBgs[i].enabled = false;
            m_EndVerses[i].enabled = false;
        }

        // The saved key carries the ending number, for example "UnlockEnd3" for ending 3.
        GameDataManager.Instance.SavePurchaseInfo("UnlockEnd" + GameDataManager.Instance.m_EndIndex);
        // Ending numbers start at 1 and arrays at 0, so ending 3 picks element 2.
        int index = GameDataManager.Instance.m_EndIndex - 1;
        m_EndVerses[index].color = new Color(1, 1, 1, 0);
        m_EndVerses[index].enabled = m_EndBgs[index].enabled = true;
        // The verse starts fully transparent, waits 1 s, fades in over 5 s, and only then makes
        // the trigger clickable.
        m_EndVerses[index].DOFade(1, 5).SetDelay(1).SetEase(Ease.InCirc).OnComplete(() => { m_Trigger.raycastTarget = true; });
    }

    public void Btn_End()
    {
        m_Common.ShowBlackScreen(false);
        CoroutineManager.Instance.DelayStart(1f, () =>
        {
            // Both values are cleared so a later visit to Mission12 decides the ending again.
            GameDataManager.Instance.m_IsEndTime = false;
            GameDataManager.Instance.m_EndIndex = 0;
            GameManager.Instance.BackToStart();
        });
    }
}
