/*
 * Sets up a scene that runs on a second bag save file and hands control back to the main bag when
 * the fox is treated. Init points GameDataManager at AppConst.BagFile2, reloads the bag data and
 * resets the bag window, and plays the chapter 5 card the first time. SetM13Gauze undoes that
 * switch in the same order before saving "CureM13Fox".
 */
using UnityEngine;

public class Mission13 : MissionBase
{
    private Window_Bag m_Bag;

    public override void Init(MissionManager Manager, MissionName Name)
    {
        base.Init(Manager, Name);
        
        // The file name must be changed before InitBagData so the reload reads the second bag
        // file, and ResetBagInfo runs after the windows are open so the bag shows that data.
        GameDataManager.Instance.m_BagFileName = AppConst.BagFile2;
        GameDataManager.Instance.InitBagData();
        m_Bag = WindowManager.Instance.OpenWindow<Window_Bag>(WindowName.Window_Bag);
        WindowManager.Instance.OpenWindow<Window_Common>(WindowName.Window_Common);
        m_Bag.ResetBagInfo();
        if (!GameDataManager.Instance.GetOpreationData("WatchCh5"))
        {
            m_Common.ShowBlackScreen(SpriteTextId.Ch5);
            CoroutineManager.Instance.DelayStart(3f, () =>
            {
                // Although this is the chapter 5 card, the saved ScriptChapter value is 6.
                GameDataManager.Instance.SaveMissionData("ScriptChapter", 6);
                GameDataManager.Instance.SaveOperationData("WatchCh5");
                m_Common.HideBlackScreen(false);
            });
        }
    }

    public override void Open()
    {
        base.Open();
        SoundManager.Instance.PauseRain();
        SoundManager.Instance.PlayBGM(SoundName.bgm_normalmemory);
        WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common).HideMissionName(true);
    }

    public void SetM13Gauze()
    {
        UIRoot.Instance.CloseAllPop();
        GameManager.Instance.GoTo(MissionName.Mission7, true, null);
        // The bag is switched back to AppConst.BagFile and reloaded after the jump to Mission7,
        // and ResetBagInfo then refreshes the bag window from the main data.
        GameDataManager.Instance.m_BagFileName = AppConst.BagFile;
        GameDataManager.Instance.InitBagData();
        m_Bag.ResetBagInfo();
        GameDataManager.Instance.SaveOperationData("CureM13Fox");
    }
}
