/*
 * Lets a UI image be dragged by pointer deltas, clamped to the m_Min/m_Max box in anchored
 * coordinates, and brings it in front of its siblings while moving. Init caches the transforms and
 * camera and can be called early, in which case Start skips it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


[RequireComponent(typeof(Image))]
public class DragBase : MonoBehaviour ,IDragHandler , IBeginDragHandler , IEndDragHandler
{
    protected RectTransform m_trans;
    protected RectTransform m_parent;
    protected Camera m_camera;
    protected Vector2 m_MovePos;
    private bool m_Init;
    public Vector2 m_Max = new Vector2(9999, 9999);
    public Vector2 m_Min = new Vector2(-9999, -9999);

    protected virtual void Start()
    {
        if (m_Init)
        {
            return;
        }
        Init();
    }

    public virtual void Init()
    {
        m_trans = transform as RectTransform;
        m_parent = m_trans.parent.transform as RectTransform;
        m_camera = UIRoot.Instance.m_Canvas.worldCamera;
        m_Init = true;
    }
    public virtual void OnDrag(PointerEventData eventData)
    {
        // The screen delta over the canvas scale is added to the anchored position, so the image
        // follows the pointer.
        m_MovePos += eventData.delta / UIRoot.Instance.m_Canvas.scaleFactor;
        m_MovePos.x = Mathf.Clamp(m_MovePos.x, m_Min.x, m_Max.x);
        m_MovePos.y = Mathf.Clamp(m_MovePos.y, m_Min.y, m_Max.y);
        m_trans.anchoredPosition = m_MovePos;
        m_trans.SetAsLastSibling();
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        // The drag starts from where the image sits now, so earlier moves and external
        // repositioning are kept.
        m_MovePos = m_trans.anchoredPosition;
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
    }
}
