/*
 * Lets a UI piece be swapped with another piece on its Pop7_Table, either by dragging it onto that
 * piece or by clicking two pieces in turn. Init must run first, because it caches the image,
 * transform, camera, owning table, value and index that every handler uses. A drag moves the piece
 * with the pointer and either hands both pieces to the table's Exchange or snaps back. Clicks
 * share the table's m_NowSelect slot as the pending first choice.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChessItem : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
{

    private Image m_image;

    /// <summary>
    /// 缓存一下自身的坐标
    /// </summary>
    internal Vector2 m_RegionPos;

    //缓存拖动时的位置差
    private Vector2 m_offset;

    private Camera m_camera;

    public RectTransform m_Trans { get; private set; }

    public int m_Value { get; private set; }

    private Pop7_Table m_PopTable;

    internal int m_Index;

    public void Init(Pop7_Table PopTable, Camera Camera, int Value, int Index)
    {
        m_PopTable = PopTable;
        m_image = GetComponent<Image>();
        m_Trans = transform as RectTransform;
        m_RegionPos = m_Trans.position;
        m_camera = Camera;

        m_Value = Value;
        m_Index = Index;
    }


    #region 拖动


    /// <summary>
    /// 拖动中
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        //将屏幕坐标转换为世界坐标
        var t_posScreenWorld = m_camera.ScreenToWorldPoint(Input.mousePosition);
        var t_pos = (Vector2)t_posScreenWorld + m_offset;
        m_Trans.position = t_pos;
    }

    /// <summary>
    /// 开始拖动
    /// </summary>
    /// <param name="eventData"></param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        // The starting position is recorded so OnEndDrag can snap back. The offset keeps the grab
        // point under the pointer instead of jumping the piece's pivot there.
        m_RegionPos = m_Trans.position;
        var t_screenWorld = m_camera.ScreenToWorldPoint(Input.mousePosition);
        m_offset = (Vector2)m_Trans.position - (Vector2)t_screenWorld;
        // The piece stops catching raycasts so the drop raycast reaches what lies beneath it.
        // Moving it to last sibling draws it above the other pieces.
        m_image.raycastTarget = false;
        m_Trans.SetAsLastSibling();
    }

    /// <summary>
    /// 停止拖动
    /// </summary>
    /// <param name="eventData"></param>
    public void OnEndDrag(PointerEventData eventData)
    {
        //ドラッグを停止する時=ドロップの時
        m_image.raycastTarget = true;

        if (eventData.pointerCurrentRaycast.gameObject != null)
        {
            // Only objects whose name starts with "Chess" count as drop targets. Any other hit, or
            // no hit, falls through to the snap-back below.
            if (eventData.pointerCurrentRaycast.gameObject.name.StartsWith("Chess"))
            {
                //发送交换信号
                m_PopTable.Exchange(this, eventData.pointerCurrentRaycast.gameObject.GetComponent<ChessItem>());
                return;
            }
        }

        //もしドロップ対象がなければ
        m_Trans.position = m_RegionPos;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The first click stores this piece and greys it. The second click exchanges the stored
        // piece with this one, restores white on the stored piece and clears the slot. Clicking
        // the same piece twice passes it as both arguments.
        if (m_PopTable.m_NowSelect == null)
        {
            m_PopTable.m_NowSelect = this;
            m_image.color = Color.grey;
        }
        else
        {
            m_PopTable.Exchange(m_PopTable.m_NowSelect, this);

            m_PopTable.m_NowSelect.m_image.color = Color.white;
            m_PopTable.m_NowSelect = null;
        }
    }
    #endregion

}
