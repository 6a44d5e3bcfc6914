/*
 * Lets a bowl recolour the pen selected in the bag. It finds which pen name the bag has selected
 * and, if that pen has a different colour, uses up the selected item and adds the pen named at
 * m_ColorIndex.
 */
using UnityEngine;
using UnityEngine.UI;

public class M10Bowl : BagPopBase
{
    /// <summary>
    /// Index into m_PenItemNames, so it must be in the range 0 to 6.
    /// </summary>
    public int m_ColorIndex;
    private string[] m_PenItemNames = new[]
        {"M2WindowPen", "M10RedPen", "M8YellowPen", "M8BluePen", "M8WhitePen", "M8PurplePen", "M2Pen"};

    private Window_Bag m_Bag;

    public override void Init(params string[] paramter)
    {
        base.Init(paramter);
        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
    }

    protected void Btn_BowlClick()
    {
        int index = -1;
        // If several names report selected, the last match wins; index stays -1 when none does.
        for (int i = 0; i < m_PenItemNames.Length; i++)
        {
            if (m_Bag.IsSelect(m_PenItemNames[i]))
            {
                index = i;
            }
        }

        // Nothing happens without a pen, or when the pen already matches this bowl, for example
        // m_ColorIndex 1 with M10RedPen selected.
        if (m_ColorIndex == index || index==-1)
        {
            return;
        }

        if (GameDataManager.Instance.GetItemInfo(m_PenItemNames[m_ColorIndex], out var iteminfo))
        {
            m_Bag.UseItem(true);
            m_Bag.GetItem(iteminfo, true, true);
        }
    }
}
