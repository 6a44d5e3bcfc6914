/*
 * Rotary dial: dragging spins it, releasing picks the m_Nums entry nearest the angle, writes it
 * into the next text slot and snaps the dial back to zero. After each pick the joined slot texts
 * are compared with m_CorrectKey; a match stops the dial and keeps the digits. When the last slot
 * is filled without a match the dial stops taking input, the digits flash red, and Btn_Reset
 * clears them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class RouletteBase : MonoBehaviour , IDragHandler , IEndDragHandler
{
    public string[] m_Nums=new string[]{string.Empty,"1","2","3","4","5","6","7","8","9","0"};
    private Image m_trigger;
    public Image m_ResetTrigger;
    public Text[] m_Texts;
    private RectTransform m_trans;
    public string m_CorrectKey;
    private int m_nowIndex;
    private float m_angle;
    
    protected void Start()
    {
        m_trigger = GetComponent<Image>();
        m_trans = m_trigger.rectTransform;
        // Integer division; with the default 11 entries m_angle is 16, and each entry spans twice
        // that, 32 degrees.
        m_angle = 180/ m_Nums.Length;
    }

    protected virtual void Success()
    {
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        m_trans.DOKill();
        // Horizontal drag turns the dial fully and vertical drag at half weight.
        m_trans.Rotate(new Vector3(0, 0, eventData.delta.x + eventData.delta.y / 2));
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        Vector3 rotation = m_trans.rotation.eulerAngles;
        // Rounds to the nearest entry; at 70 degrees, 70/16/2 = 2.19 becomes 2 and picks "2".
        float index = rotation.z / m_angle / 2;
        int nearestIndex = (int)index;
        if (index - nearestIndex >= 0.5f)
        {
            nearestIndex++;
        }
        // Index 0, the empty entry, and indices past the end pick nothing and do not advance the
        // slot.
        if (nearestIndex > 0 && nearestIndex < m_Nums.Length)
        {
            m_Texts[m_nowIndex].text = m_Nums[nearestIndex];
            string s = string.Empty;
            for (int i = 0; i < m_Texts.Length; i++)
            {
                s += m_Texts[i].text;
            }

            if (s.Equals(m_CorrectKey))
            {
                m_ResetTrigger.raycastTarget = m_trigger.raycastTarget = false;
                Success();
            }
            m_nowIndex++;
        }
        if (m_nowIndex >= m_Texts.Length && m_trigger.raycastTarget)
        {
            m_trigger.raycastTarget = false;
            for (int i = 1; i < m_Texts.Length; i++)
            {
                m_Texts[i].DOBlendableColor(Color.red, 0.25f).SetLoops(4,LoopType.Yoyo);
            }
            m_Texts[0].DOBlendableColor(Color.red, 0.25f).SetLoops(4,LoopType.Yoyo).OnComplete(()=> {
                Btn_Reset();
            });
        }
        m_trans.DORotate(Vector3.zero,0.1f);
    }

    public void Btn_Reset()
    {
        // Clears all slots, finishes their colour tweens and lets the dial be turned again from
        // the first slot.
        m_nowIndex = 0;
        m_trigger.raycastTarget = true;
        for (int i = 0; i < m_Texts.Length; i++)
        {
            m_Texts[i].DOComplete();
            m_Texts[i].text = string.Empty;
        }
    }
}
