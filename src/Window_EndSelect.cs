/*
 * Shows the ending selection screen, reveals entries according to two saved completion flags, and
 * passes the chosen ending index on to Mission12.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_EndSelect : WindowBase
{
    public Text[] m_Texts;
    public GameObject[] m_EndGos;

    /// <summary>
    /// Language last used for the labels, so RefreshText rewrites them only after the setting
    /// changes.
    /// </summary>
    int m_Language;

    public override void Open()
    {
        base.Open();
        bool end1 = GameDataManager.Instance.GetOpreationData("CompleteJigsaw1Part");
        bool end2 = GameDataManager.Instance.GetOpreationData("CompleteJigsaw2Part");
        // One completed part reveals entry 0; completing both also reveals entry 1.
        if (end1 || end2)
        {
            m_EndGos[0].SetActive(true);
        }
        if (end1 && end2)
        {
            m_EndGos[1].SetActive(true);
        }
        RefreshText();
    }

    public void RefreshText()
    {
        if (m_Language != GameDataManager.Instance.Language)
        {
            m_Language = GameDataManager.Instance.Language;
            for (int i = 0; i < m_Texts.Length; i++)
            {
                // Label i takes text ID 143 + i; for example, the third label reads ID "145".
                m_Texts[i].text = LanguageManager.Instance.GetText((i + 143).ToString());
            }
        }
    }

    public void Btn_ReFight()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);
        ((Mission7)MissionManager.Instance.m_MissionNow).m_PanelFight.Open();
        Close();
    }

    public void Btn_EndSlect(int index)
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);
        Close();
        // The ending index is stored before the switch to Mission12.
        GameDataManager.Instance.m_EndIndex = index;
        GameManager.Instance.GoTo(MissionName.Mission12);
    }
}
