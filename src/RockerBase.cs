/*
 * Joystick that traces a path across a grid of cells, one m_OffsetDis step per swipe. OnDrag lets
 * the knob slide along one axis from its current cell, clamped to neighbouring cells. OnEndDrag
 * either springs it back or commits a step, appends the new cell number to m_myKey and tweens it
 * into place. When the path equals m_CorrectKey, Success is called; when it is as long without
 * matching, the light flashes and everything resets. Start calls Btn_Reset, which must run before
 * dragging since it sets the cell indices and limits.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RockerBase : MonoBehaviour , IDragHandler,IEndDragHandler
{

    public int m_RowCount=3;
    public int m_ColCount=3;
    public int m_OffsetDis = 100;
    public int m_DefaultRowIndex=1,m_DefaultColIndex=1;
    public Image m_TipLightImage,m_ResetTrigger;
    protected Image m_rockerImage;
    protected RectTransform m_trans;
    protected RectTransform m_parent;
    protected Camera m_camera;

    public string m_CorrectKey;
    protected float m_MinMoveDis;
    protected int m_MoveSpeed;
    protected Vector2 m_DefaultPos;
    protected int m_NowRowIndex, m_NowColIndex;
    protected Vector2 m_RegionPos;
    protected Vector2 m_MaxPos, m_MinPos;
    protected string m_myKey;
    protected bool m_IsOver;

    protected void Start()
    {
        m_rockerImage = GetComponent<Image>();
        m_trans = m_rockerImage.rectTransform;
        m_parent = m_trans.parent.transform as RectTransform;
        m_camera = UIRoot.Instance.m_Canvas.worldCamera;
        m_DefaultPos = m_trans.anchoredPosition;
        // Speed equals the step length, so a full step takes one second; the threshold is 15%,
        // e.g. 15 units for a step of 100.
        m_MoveSpeed = m_OffsetDis;
        m_MinMoveDis = m_OffsetDis * 0.15f;
        Btn_Reset();
    }

    public virtual void Success() { }

    public void OnDrag(PointerEventData eventData)
    {
        // Raycasts on the knob stay off until the settling tween re-enables them, so a new drag
        // cannot start mid-move.
        m_rockerImage.raycastTarget = false;
        Vector2 dis = m_trans.anchoredPosition - m_RegionPos;
        float disx = Mathf.Abs(dis.x), disy = Mathf.Abs(dis.y);
        float deltax = Mathf.Abs(eventData.delta.x), deltay = Mathf.Abs(eventData.delta.y);
        Vector2 pos = m_trans.anchoredPosition;
        if (deltax > deltay)
        {
            // Axis lock: a horizontal move is ignored while the knob already sits further off
            // along y than x by more than the threshold.
            if ((disy - disx) > m_MinMoveDis)
            {
                return;
            }
            pos.x += eventData.delta.x / UIRoot.Instance.m_Canvas.scaleFactor;
            pos.y = m_RegionPos.y;
            pos.x = Mathf.Clamp(pos.x, m_MinPos.x, m_MaxPos.x);
        }
        else
        {
            if ((disx - disy) > m_MinMoveDis)
            {
                return;
            }
            pos.y += eventData.delta.y / UIRoot.Instance.m_Canvas.scaleFactor;
            pos.x = m_RegionPos.x;
            pos.y = Mathf.Clamp(pos.y, m_MinPos.y, m_MaxPos.y);
        }
        m_trans.anchoredPosition = pos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Vector2 dis = m_trans.anchoredPosition - m_RegionPos;
        float disx = Mathf.Abs(dis.x), disy = Mathf.Abs(dis.y);
        if (disx > disy)
        {
            if (disx < m_MinMoveDis)
            {
                // Springs back in time proportional to distance; 10 units off at speed 100 takes
                // 0.1 s.
                m_trans.DOAnchorPos(m_RegionPos, disx / m_MoveSpeed).OnComplete(() =>
                {
                    m_rockerImage.raycastTarget = true;
                });
                return;
            }
            if (dis.x > 0)
            {
                // Moving right increases the column; moving up decreases the row, so row 0 is the
                // top row.
                m_NowColIndex++;
                m_RegionPos.x += m_OffsetDis;
            }
            else
            {
                m_NowColIndex--;
                m_RegionPos.x -= m_OffsetDis;
            }
            // Cell number is column plus row times m_ColCount; from the default (1,1) a right
            // swipe gives column 2 and appends "5".
            m_myKey += (m_NowColIndex + m_NowRowIndex*m_ColCount).ToString();
            CalculateMinMax();
            // Only the remaining distance is tweened; released 60 into a 100 step, it takes 40/100
            // = 0.4 s.
            m_trans.DOAnchorPos(m_RegionPos, (m_OffsetDis - disx) / m_MoveSpeed).OnComplete(() =>
            {
                if (!m_IsOver)
                {
                    m_rockerImage.raycastTarget = true;
                }
                
            });
        }
        else
        {
            if (disy < m_MinMoveDis)
            {
                m_trans.DOAnchorPos(m_RegionPos, disy / m_MoveSpeed).OnComplete(() =>
                {
                    m_rockerImage.raycastTarget = true;
                });
                return;
            }
            if (dis.y > 0)
            {
                m_NowRowIndex--;
                m_RegionPos.y += m_OffsetDis;
            }
            else
            {
                m_NowRowIndex++;
                m_RegionPos.y -= m_OffsetDis;
            }
            m_myKey += (m_NowColIndex + m_NowRowIndex * m_ColCount).ToString();
            CalculateMinMax();
            m_trans.DOAnchorPos(m_RegionPos, (m_OffsetDis - disy) / m_MoveSpeed).OnComplete(() =>
            {
                if (!m_IsOver)
                {
                    m_rockerImage.raycastTarget = true;
                }
            });
        }
        // The check runs right after the commit, before the tween ends; m_IsOver keeps the
        // finished tween from re-enabling the knob.
        if (m_myKey.Equals(m_CorrectKey))
        {
            m_TipLightImage.color = Color.green;
            m_ResetTrigger.raycastTarget = false;
            m_IsOver = true;
            Success();
        }
        else if (m_myKey.Length >= m_CorrectKey.Length)
        {
            // Four 0.1 s yoyo loops toward transparent make the light blink.
            m_TipLightImage.DOBlendableColor(new Color(1, 1, 1, 0), 0.1f).SetLoops(4, LoopType.Yoyo);
            Btn_Reset();
        }
    }
    public void Btn_Reset()
    {
        // Kills any pending tween so its callback cannot run after the reset.
        m_trans.DOKill();
        m_rockerImage.raycastTarget = true;
        m_NowRowIndex = m_DefaultRowIndex;
        m_NowColIndex = m_DefaultColIndex;
        // Resets both the drawn position and the logical cell, keeping them matched.
        m_trans.anchoredPosition = m_RegionPos = m_DefaultPos;
        m_myKey = string.Empty;
        CalculateMinMax();
    }
    public void CalculateMinMax()
    {
        // Each bound extends one step only where a neighbouring cell exists; y upward means a
        // smaller row index.
        m_MaxPos= m_MinPos= m_RegionPos;
        if (m_NowColIndex < (m_ColCount-1))
        {
            m_MaxPos.x += m_OffsetDis;
        }
        if (m_NowColIndex > 0)
        {
            m_MinPos.x -= m_OffsetDis;
        }
        if (m_NowRowIndex < (m_RowCount-1))
        {
            m_MinPos.y -= m_OffsetDis;
        }
        if (m_NowRowIndex >0)
        {
            m_MaxPos.y += m_OffsetDis;
        }
    }
}
