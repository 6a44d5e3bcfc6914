/*
 * Keypad that appends each pressed string to a typed code, shows it and compares it
 * case-insensitively with m_CorrectKeys. A match disables the keys; Success then runs after the
 * PasswordRight tween, either at once when m_IsAutoSuccess is set or when Btn_Right is pressed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PMBase : BagPopBase {

    public Image[] m_ClickTriggers;
    public Text m_ContentText;
    public string m_CorrectKeys;
    public bool m_IsAutoSuccess;
    protected string m_myKey=string.Empty;
  
    protected virtual void Success()
    {
        for (int i = 0; i < m_ClickTriggers.Length; i++)
        {
            m_ClickTriggers[i].Hide(false);
            m_ClickTriggers[i].GetComponentInChildren<Text>().Hide();
        }
        m_ContentText.Hide();
    }

    public virtual void Btn_SetNum(string index)
    {
        m_myKey += index;
        m_ContentText.text = string.Format("{0}", m_myKey);
        // There is no length limit, so once a typed code is longer than the answer it only matches
        // again after Back or Clear.
        if (m_myKey.ToLower().Equals(m_CorrectKeys.ToLower()))
        {
            for (int i = 0; i < m_ClickTriggers.Length; i++)
            {
                m_ClickTriggers[i].raycastTarget = false;
            }
            if (m_IsAutoSuccess)
            {
                m_ContentText.PasswordRight().OnComplete(Success);
            }
        }
    }

    public void Btn_Back()
    {
        // Back does nothing on an empty code.
        if (m_myKey.Length >= 1)
        {
            m_myKey = m_myKey.Remove(m_myKey.Length - 1);
            m_ContentText.text = string.Format("{0}", m_myKey);
        }
    }

    public void Btn_Clear()
    {
        m_ContentText.text = m_myKey=string.Empty;
    }
    public void Btn_Right()
    {
        // Needs the same match as typing does; a wrong code does nothing here.
        if (m_myKey.ToLower().Equals(m_CorrectKeys.ToLower()))
        {
            m_ContentText.PasswordRight().OnComplete(Success);
        }
    }
}
