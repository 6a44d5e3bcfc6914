/*
 * Column-style code machine: each click advances one column through m_ChooseNum and scrolls its
 * strip, then the chosen labels of all columns are joined and compared with m_CorrectKey. A match
 * disables clicks, sets m_IsOver and calls Success after the last scroll.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// sides password machine
/// </summary>
public class SPMBase : BagPopBase 
{
    public Image[] m_ItemTriggers;
    public RectTransform[] m_ContentTrans;
    public string m_CorrectKey;

    [HideInInspector]
    public string[] m_ChooseNum;
    [HideInInspector]
    public int[] m_myKey;
    [HideInInspector]
    public float m_ItemSpace;

    protected virtual void Success() { }

    public virtual void Btn_ItemClick(int index)
    {
        // Wraps at the label count, so the last label steps back to the first.
        m_myKey[index] = (++m_myKey[index]) % m_ChooseNum.Length;
        m_ContentTrans[index].DOComplete();
        var tween = m_ContentTrans[index].DOAnchorPosY(m_ItemSpace * ((m_ChooseNum.Length - m_myKey[index]*2)), 0.1f);
        string key = string.Empty;
        for (int i = 0; i < m_myKey.Length; i++)
        {
            // Joins the displayed labels rather than the indices, so m_CorrectKey is written in
            // labels.
            key += m_ChooseNum[m_myKey[i]];
        }
        if (key .Equals(m_CorrectKey))
        {
            for (int i = 0; i < m_ItemTriggers.Length; i++)
            {
                m_ItemTriggers[i].raycastTarget = false;
            }
            tween.OnComplete(Success);
            m_IsOver = true;
        }
    }
}
