/*
 * Spends m_Consume gold to skip a puzzle: the success callback opens m_Lock, or m_Pop when no lock
 * is set, so one of them must be assigned, then hides the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkipItem : MonoBehaviour {
    public Text m_SkipText;
    public Text m_GoldText;

    public LockBase m_Lock;
    public PopBase m_Pop;

    public int m_Consume;

    void Awake()
    {
        // The lock is already open, so the button hides before its price is shown.
        if(m_Lock != null && m_Lock.m_LockOpen)
        {
            gameObject.SetActive(false);
            return;
        }

        m_GoldText.text = m_Consume.ToString();
    }

    void OnEnable()
    {
        m_SkipText.SetText(TextID.BtnSkipPuzzles);
    }

    public void Btn_Skip()
    {
        GameDataManager.Instance.ChargeGoldSkip(m_Consume, () => 
        {
            if(m_Lock != null)
            {
                m_Lock.MakeLockOpen();
            }
            else
            {
                m_Pop.MakeLockOpen();
            }

            gameObject.SetActive(false);
        });
    }
}
