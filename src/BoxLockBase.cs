/*
 * Runs a box combination lock of rolling digit columns: each click advances one column's index,
 * scrolls its strip and shows the label, then the indices of all columns are joined and compared
 * with m_CorrectKey. On a match the triggers stop taking clicks, and after the last scroll the box
 * shows open, the lock texts hide and the popup closes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BoxLockBase :BagPopBase {

    public Image m_BoxCloseImage, m_BoxOpenImage, m_BoxLockImage;
    public Image[] m_ItemTriggers;
    public Text[] m_BoxLockTexts;
    public RectTransform[] m_ContentTrans;
    public GameObject m_PasswordGo;
    public string m_CorrectKey;
    [HideInInspector]
    public bool m_IsPasswordOver = false;
    [HideInInspector]
    public int m_NumCount;
    [HideInInspector]
    public int[] m_myKey;
    [HideInInspector]
    public float m_ItemSpace;
    [HideInInspector]
    public string[] m_ChooseNum;

    protected virtual void PasswordSuccess()
    {
        m_BoxCloseImage.Hide();
        m_BoxOpenImage.Show();
        m_BoxLockImage.Hide(false);
        for (int i = 0; i < m_BoxLockTexts.Length; i++)
        {
            m_BoxLockTexts[i].Hide();
        }
        m_IsPasswordOver = true;
        UIRoot.Instance.ClosePop();
    }

    public void Btn_OpenPasswords()
    {
        m_PasswordGo.SetActive(true);
    }

    public void Btn_PasswordItemClick(int index)
    {
        // Wraps at m_NumCount; with 10 values, 9 becomes 0.
        m_myKey[index] = (++m_myKey[index]) % m_NumCount;
        m_ContentTrans[index].DOComplete();
        // Strip offset: with spacing 20, 10 values and index 3 the target y is 20*(10-6) = 80.
        var tween= m_ContentTrans[index].DOAnchorPosY(m_ItemSpace * ((m_NumCount - m_myKey[index]*2)), 0.1f);
        m_BoxLockTexts[index].text = string.Format("{0}", m_ChooseNum[m_myKey[index]]);
        string key = string.Empty;
        for (int i = 0; i < m_BoxLockTexts.Length; i++)
        {
            // The key is built from raw indices, not from m_ChooseNum labels, so m_CorrectKey must
            // be written as indices.
            key += m_myKey[i];
        }
        if (key.Equals(m_CorrectKey))
        {
            for (int i = 0; i < m_ItemTriggers.Length; i++)
            {
                m_ItemTriggers[i].raycastTarget = false;
            }
            // PasswordSuccess waits for the final scroll tween to end.
            tween.OnComplete(PasswordSuccess);
        }
    }

    public void Btn_PasswordOver()
    {
        // The popup closes here only once the lock has been opened.
        if (m_IsPasswordOver)
        {
            UIRoot.Instance.ClosePop();
        }
    }
}
