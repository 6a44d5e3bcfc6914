/*
 * Toggles drawers in a table popup. Each button plays a drawer sound, flips its slot's open flag,
 * and shows or hides the matching image.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pop1_Table:PopBase
{
    public Image[] m_TableImages;
    /// <summary>
    /// Eight fixed slots, all closed at start, so any index above 7 throws.
    /// </summary>
    private bool[] m_TableOpens = new bool[8];
    
    public void Btn_OpenTable(int index)
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_opendraw);
        if (m_TableOpens[index])
        {
            m_TableImages[index].InVisiable(false);
            m_TableOpens[index] = false;
            
        }
        else
        {
            m_TableImages[index].Visiable(true);
            m_TableOpens[index] = true;
        }
    }
}
