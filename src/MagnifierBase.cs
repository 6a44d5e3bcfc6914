/*
 * Drags a magnifier whose mask follows it while a big picture inside moves the opposite way,
 * scaled by m_PixelRate, so the mask shows the matching area of the picture. Start turns the free
 * travel of the picture into drag limits around the starting position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MagnifierBase : DragBase
{
    public RectTransform m_MaskTrans, m_BigPicTrans;
    public Vector2 m_PixelRate;
    protected Vector2 m_MagnifierRegionPos;

    protected override void Start()
    {
        base.Start();
        m_MagnifierRegionPos = m_trans.anchoredPosition;
        // Example: a 1000-wide picture in a 200-wide mask can shift 400 each way; with rate 2 the
        // magnifier may move 200 from its start.
        var canMaxpos = (m_BigPicTrans.sizeDelta - m_MaskTrans.sizeDelta) * 0.5f;
        m_Max.x = m_MagnifierRegionPos.x + canMaxpos.x / m_PixelRate.x;
        m_Max.y = m_MagnifierRegionPos.y + canMaxpos.y / m_PixelRate.y;
        m_Min.x = m_MagnifierRegionPos.x - canMaxpos.x / m_PixelRate.x;
        m_Min.y = m_MagnifierRegionPos.y - canMaxpos.y / m_PixelRate.y;
    }

    public override void OnDrag(PointerEventData eventData)
    {
        
        base.OnDrag(eventData);
        m_MaskTrans.anchoredPosition = m_trans.anchoredPosition;
        // Moving the magnifier 50 right with rate 2 puts the picture at -100, so the matching area
        // stays under the mask.
        Vector2 pos = new Vector2((m_MagnifierRegionPos.x - m_trans.anchoredPosition.x) * m_PixelRate.x, (m_MagnifierRegionPos.y - m_trans.anchoredPosition.y) * m_PixelRate.y);
        m_BigPicTrans.anchoredPosition = pos;
    }
}
