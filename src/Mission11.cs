/*
 * Controls a scene whose music depends on the chapter and whose chats lead to the map or other
 * missions. ChargeChat does nothing until "GetM11Map" is saved. It then tries chats 24 and 46 in
 * that order, moving on only when StartChat returns false, and falls back to a memory sequence
 * during end time. Close hides that memory object again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Mission11 : MissionBase
{
    public Image m_LightImage;
    public GameObject m_MemoryGo;

    public override void Init(MissionManager Manager, MissionName Name)
    {
        base.Init(Manager, Name);

        m_LightImage.DOFade(0.3f, 5).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).SetEase(Ease.InOutBounce).Pause();
    }

    public override void Open()
    {
        base.Open();
        m_LightImage.DORestart();
        // Chapters 0 to 3 get the dream music, and chapter 4 and later get the real-scene music.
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

        m_LightImage.DOPause();
        m_MemoryGo.SetActive(false);
    }

    public override void ChargeChat()
    {
        if (!GameDataManager.Instance.GetOpreationData("GetM11Map"))
        {
            return;
        }

        // A finish callback is set only for a chat that actually started, so each branch controls
        // where its own chat leads.
        if (m_Chat.StartChat("24", true))
        {
            m_Chat.SetFinishCallBack(() =>
            {
                WindowManager.Instance.OpenWindow<Window_Map>(WindowName.Window_Map);
            });
        }
        else if (m_Chat.StartChat("46", true))
        {
            m_Chat.SetFinishCallBack(() =>
            {
                // The map window's GameObject is passed along with the jump to Mission6.
                GameManager.Instance.GoTo(MissionName.Mission6, true, WindowManager.Instance.GetWindow<Window_Map>(WindowName.Window_Map).gameObject);
            });
        }
        else if (GameDataManager.Instance.m_IsEndTime)
        {
            // In end time the memory object is shown, and after chat 38 play returns to Mission2
            // with no further branch.
            m_MemoryGo.SetActive(true);
            SoundManager.Instance.PlayBGM(SoundName.bgm_normalmemory);
            m_Chat.StartChat("38", false);
            m_Chat.SetFinishCallBack(() =>
            {
                GameManager.Instance.GoTo(MissionName.Mission2, false, null);
            });
        }
    }
}
