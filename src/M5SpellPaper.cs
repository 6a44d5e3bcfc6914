/*
 * Shows and hands out the spell drawn on the paper. The index saved under
 * m_DrawSpellOperationName, or -1 if none, selects which of the five spell images is shown.
 * DrawSpell calls InitSpell when a drawing matches. Btn_GetSpell either opens the drawing panel,
 * when nothing is drawn and M10RedPen is selected, or gives the drawn spell as an item and marks
 * the pop done.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class M5SpellPaper : BagPopBase
{
    public Image[] m_SpellImages;
    public string m_DrawSpellOperationName;

    public GameObject m_DrawPanel;

    private int m_nowIndex;

    private string[] m_SpellNames = new string[]
    {
        "M5Spell1",
        "M5Spell2",
        "M5Spell3",
        "M5Spell4",
        "M5Spell5"
    };

    public override void Init(params string[] paramter)
    {
        base.Init(paramter);
        // -1 means no spell has been drawn yet.
        m_nowIndex = GameDataManager.Instance.GetMissionData(m_DrawSpellOperationName, -1);
        if (m_nowIndex != -1)
        {
            m_SpellImages[m_nowIndex].Visiable();
        }
    }

    public override void Close()
    {
        m_DrawPanel.SetActive(false);
        base.Close();
    }

    public void InitSpell(int index)
    {
        // Each spell index can be drawn once. A repeat is ignored and the current index is kept.
        if (GameDataManager.Instance.GetOpreationData("DrawSpell" + index))
        {
            return;
        }
        // Saving the index here is what lets Init show the same image after a reload.
        GameDataManager.Instance.SaveMissionData(m_DrawSpellOperationName, index);

        GameDataManager.Instance.SaveMissionData("DrawSpell" + index, 1);
        m_nowIndex = index;
        m_DrawPanel.SetActive(false);
        m_SpellImages[m_nowIndex].Show();
    }

    public void Btn_GetSpell()
    {
        if (m_nowIndex == -1)
        {
            if (WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).IsSelect("M10RedPen"))
            {
                m_DrawPanel.SetActive(true);
            }
            else
            {
                WindowManager.Instance.OpenWindow<Window_Common>(WindowName.Window_Common).ShowFloatingText("2067");
            }
        }
        else
        {
            // Taking a spell while in chapter 4 moves on to chapter 5.
            if (GameDataManager.Instance.ChapterIndex == 4)
            {
                GameManager.Instance.EnterChapter5();
            }
            ItemInfo info;
            if(GameDataManager.Instance.GetItemInfo(m_SpellNames[m_nowIndex],out info))
            {
                WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).GetItem(info, true, true);
            }

            m_IsDelete = true;
            m_IsOver = true;

            // The chat starts only once all five spell items are in the bag, in whatever order
            // they were gained.
            bool isCompleted = true;
            isCompleted &= GameDataManager.Instance.m_BagData.Contains("M5Spell1");
            isCompleted &= GameDataManager.Instance.m_BagData.Contains("M5Spell2");
            isCompleted &= GameDataManager.Instance.m_BagData.Contains("M5Spell3");
            isCompleted &= GameDataManager.Instance.m_BagData.Contains("M5Spell4");
            isCompleted &= GameDataManager.Instance.m_BagData.Contains("M5Spell5");

            if (isCompleted)
            {
                WindowManager.Instance.OpenWindow<Window_Chat>(WindowName.Window_Chat).StartChat("51", true);
            }
        }
    }
}
