/*
 * Runs a shadow puzzle with three hats, each slid along its own track by Next and Pre buttons.
 * Each press moves a hat one step and appends "1" or "-1" to that hat's text key. When a key
 * reaches its target length it is compared, and a wrong key resets only that hat. The puzzle is
 * solved only when all three keys match at once; this saves a flag, disables the triggers and
 * closes the pop, and Init reads the same flag to restore the solved layout.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Pop9_ShadowPlay : PopBase {
    public RectTransform[] m_HatTrans;
    public RectTransform[] m_HatChildTrans;
    public Image[] m_Triggers;
    public Image m_DumpImage;
    /// <summary>
    /// These are the target move sequences, one per hat. Tracing key 0: five steps forward, three
    /// back, two forward and three back ends at step 1. Keys 1 and 2 end at steps 4 and 2.
    /// </summary>
    string[] m_Keys = new string[]
    {
        "11111-1-1-111-1-1-1","111-1-11111-1","11-11111-1-1-1"
    };

    string[] m_MyKeyS = new string[3];
    int[] m_MyKeyI = new int[3];
    public override void Init(params string[] paramters)
    {
        base.Init(paramters);
        if(GameDataManager.Instance.GetOpreationData("OpenM9ShadowPlay"))
        {
            for(int i =0;i<m_Triggers.Length;i++)
            {
                m_Triggers[i].raycastTarget = false;
            }

            // Places each hat at its solved step: x = -120 + step*30 gives -90, 0 and -60 for
            // steps 1, 4 and 2. The children use -60 + step*15.
            m_HatTrans[0].anchoredPosition = new Vector2(-90, m_HatTrans[0].anchoredPosition.y);
            m_HatChildTrans[0].anchoredPosition = new Vector2(-45, m_HatChildTrans[0].anchoredPosition.y);
            m_HatTrans[1].anchoredPosition = new Vector2(0, m_HatTrans[1].anchoredPosition.y);
            m_HatChildTrans[1].anchoredPosition = new Vector2(0, m_HatChildTrans[1].anchoredPosition.y);
            m_HatTrans[2].anchoredPosition = new Vector2(-60, m_HatTrans[2].anchoredPosition.y);
            m_HatChildTrans[2].anchoredPosition = new Vector2(-30, m_HatChildTrans[2].anchoredPosition.y);
            m_DumpImage.InVisiable(false);
        }
    }

    public void Btn_Next(int index)
    {
        // The step is clamped to 0..8, so the hat moves between x -120 and 120 and its child
        // between -60 and 60.
        m_MyKeyI[index] = Mathf.Clamp(++m_MyKeyI[index], 0, 8);
        m_MyKeyS[index] += "1";
        m_HatTrans[index].DOAnchorPosX(-120 + m_MyKeyI[index] * 30, 0.1f);
        m_HatChildTrans[index].anchoredPosition = new Vector2(-60+m_MyKeyI[index]*15,m_HatChildTrans[index].anchoredPosition.y);
        if(m_MyKeyS[index].Length >= m_Keys[index].Length)
        {
            // This hat's key matches, but the pop closes only if the other two keys also match.
            // Otherwise the method returns and keeps this key; the next press on this hat makes it
            // longer than the target, so it resets.
            if(m_MyKeyS[index] == m_Keys[index])
            {
                for(int i =0;i<m_MyKeyS.Length;i++)
                {
                    if(m_MyKeyS[i] != m_Keys[i])
                    {
                        return;
                    }
                }
                GameDataManager.Instance.SaveOperationData("OpenM9ShadowPlay");
                for (int i = 0; i < m_Triggers.Length; i++)
                {
                    m_Triggers[i].raycastTarget = false;
                }
                m_DumpImage.Hide(false);
                UIRoot.Instance.ClosePop();
            }
            else
            {
                m_MyKeyI[index] = 0;
                m_MyKeyS[index] = string.Empty;
                // Kills the running slide before tweening the hat back to its start.
                m_HatTrans[index].DOKill();
                m_HatTrans[index].DOAnchorPosX(-120, 0.1f);
                m_HatChildTrans[index].anchoredPosition = new Vector2(-60, m_HatChildTrans[index].anchoredPosition.y);
            }

        }
   
    }

    public void Btn_Pre(int index)
    {
        // Here the step is clamped to 0..7, one less than Btn_Next allows.
        m_MyKeyI[index] = Mathf.Clamp(--m_MyKeyI[index], 0, 7);
        m_MyKeyS[index] += "-1";
        // Returning to step 0 discards the typed moves, so moves made before the hat came back to
        // its start never count toward the key.
        if(m_MyKeyI[index] == 0)
        {
            m_MyKeyS[index] = string.Empty;
        }
        m_HatTrans[index].DOAnchorPosX(-120 + m_MyKeyI[index] * 30, 0.1f);
        m_HatChildTrans[index].anchoredPosition = new Vector2(-60 + m_MyKeyI[index] * 15, m_HatChildTrans[index].anchoredPosition.y);
        if (m_MyKeyS[index].Length >= m_Keys[index].Length)
        {
            if (m_MyKeyS[index] == m_Keys[index])
            {
                for (int i = 0; i < m_MyKeyS.Length; i++)
                {
                    if (m_MyKeyS[i] != m_Keys[i])
                    {
                        return;
                    }
                }
                GameDataManager.Instance.SaveOperationData("OpenM9ShadowPlay");
                for (int i = 0; i < m_Triggers.Length; i++)
                {
                    m_Triggers[i].raycastTarget = false;
                }
                m_DumpImage.Hide(false);
                UIRoot.Instance.ClosePop();
            }
            else
            {
                m_MyKeyI[index] = 0;
                m_MyKeyS[index] = string.Empty;
                m_HatTrans[index].DOKill();
                m_HatTrans[index].DOAnchorPosX(-120, 0.1f);
                m_HatChildTrans[index].anchoredPosition = new Vector2(-60, m_HatChildTrans[index].anchoredPosition.y);
            }

        }
      
    }

}
