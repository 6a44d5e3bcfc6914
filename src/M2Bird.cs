/*
 * Tracks which bird spots have been found. Init calls Visiable(false) on both triggers at each
 * index already saved under "FindM2Bird" plus that index. Btn_Click saves that key and calls
 * Show(false) on both triggers at the index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class M2Bird : BagPopBase
{
    public Image[] m_LeftTriggers;
    public Image[] m_RightTriggers;

    public override void Init(params string[] paramter)
    {
        base.Init(paramter);

        for (int i = 0; i < m_LeftTriggers.Length; i++){
            if (GameDataManager.Instance.GetOpreationData("FindM2Bird" + i))
            {
                m_LeftTriggers[i].Visiable(false);
                m_RightTriggers[i].Visiable(false);
            }
        }
    }

    public void Btn_Click(int index)
    {
        GameDataManager.Instance.SaveOperationData("FindM2Bird" + index);
        m_LeftTriggers[index].Show(false);
        m_RightTriggers[index].Show(false);
    }
}
