/*
 * Implements a seismograph lock in which trigger buttons are toggled on and off. The lock opens
 * when exactly the set {1, 4, 7, 3} is on, in any order. Selection is kept as a string of indexes,
 * and the saved flag "OpenM11Seismograph" restores the open state in Init.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Pop11_Seismograph : PopBase
{
    public Image[] m_Triggers;
    public Image[] m_BallImage;
    public Image m_OpenImage;
    public Image m_LightImage;
    private string m_Key = "1473";
    private string m_MyKey = string.Empty;

    public override void Init(params string[] paramters)
    {
        base.Init(paramters);
        // The light fades out over 10 s and back forever; it is created again on each Init.
        m_LightImage.DOFade(0, 10).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutBounce);
        if (GameDataManager.Instance.GetOpreationData("OpenM11Seismograph"))
        {
            for (int i = 0; i < m_Triggers.Length; i++)
            {
                m_Triggers[i].raycastTarget = false;
            }
            for (int i = 0; i < m_BallImage.Length; i++)
            {
                m_BallImage[i].Visiable(true);
            }
            m_OpenImage.Visiable();
            // The solved state shows the same four triggers that the key lists.
            m_Triggers[1].Visiable();
            m_Triggers[4].Visiable();
            m_Triggers[7].Visiable();
            m_Triggers[3].Visiable();
        }
    }

    public void Btn_TriggerClick(int index)
    {
        // Clicking an index already in the string removes it and hides its trigger, so each index
        // appears at most once.
        if (m_MyKey.Contains(index.ToString()))
        {
            m_MyKey = m_MyKey.Replace(index.ToString(), string.Empty);
            m_Triggers[index].Hide();
        }
        else
        {
            m_MyKey += index;
            m_Triggers[index].Show();
        }
        if (m_MyKey.Length == m_Key.Length)
        {
            // Only membership is checked, not order: clicking 3, 1, 7, 4 gives "3174", and each
            // character is in "1473", so the lock opens.
            for (int i = 0; i < m_MyKey.Length; i++)
            {
                if (!m_Key.Contains(m_MyKey.Substring(i, 1)))
                {
                    // Any index outside the key leaves the lock shut; the player must toggle it
                    // off.
                    return;
                }
            }
            GameDataManager.Instance.SaveOperationData("OpenM11Seismograph");
            for (int i = 0; i < m_Triggers.Length; i++)
            {
                m_Triggers[i].raycastTarget = false;
            }
            for (int i = 0; i < m_BallImage.Length; i++)
            {
                m_BallImage[i].Show(true);
            }
            m_OpenImage.Show();
        }
    }
}
