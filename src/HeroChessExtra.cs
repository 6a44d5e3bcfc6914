/*
 * Runs one piece of a sliding-block puzzle on Mission15's board, which has 4 columns and 5 rows; a
 * true cell in m_Checkerboard means the cell is empty. OnBeginDrag looks at the board around the
 * piece's footprint to find which one-cell steps are open, and widens the drag bounds m_Min/m_Max
 * by 75 units toward each open side. OnDrag keeps the piece inside those bounds and locks it to
 * one axis. OnEndDrag then either snaps the piece back or commits one full 75-unit step, freeing
 * the cells it leaves and filling the ones it enters. The calls must run in the order begin, drag,
 * end, because the open-direction flags and the start position are only set in OnBeginDrag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HeroChessExtra : DragBase, IEndDragHandler
{
    /// <summary>
    /// Owner of the shared board. Every piece reads and writes the same m_Checkerboard, so the
    /// board stays consistent only while each piece's covered cells are false and its m_PosX/m_PosY
    /// match where it is drawn.
    /// </summary>
    public Mission15 m_Mission;
    /// <summary>
    /// Column of the piece's top-left cell, from 0 to 3. Types 1 and 2 also cover column m_PosX +
    /// 1.
    /// </summary>
    public int m_PosX;
    /// <summary>
    /// Row of the piece's top-left cell, from 0 to 4, counting downward. A step up lowers this
    /// value and raises anchoredPosition.y. Types 0 and 1 also cover row m_PosY + 1.
    /// </summary>
    public int m_PosY;

    //0-关羽，1-曹操，2-武将，3-小兵
    public int m_Type;
    /// <summary>
    /// Open directions found in OnBeginDrag and read back in OnEndDrag, so a release can only
    /// commit a step that was free when the drag began.
    /// </summary>
    private bool m_CanMoveLeft;
    private bool m_CanMoveRight;
    private bool m_CanMoveUp;
    private bool m_CanMoveDown;
    /// <summary>
    /// Anchored position at drag start. The dead zone and axis lock in OnDrag and the final snap in
    /// OnEndDrag are all measured from it.
    /// </summary>
    private Vector2 m_RegionPos;
    /// <summary>
    /// Recomputes the allowed steps at every drag start, because other pieces may have moved since
    /// the last one. m_Min and m_Max start equal to the current position, so a blocked direction
    /// leaves no room to move on that side.
    /// </summary>
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        m_CanMoveLeft = false;
        m_CanMoveRight = false;
        m_CanMoveUp = false;
        m_CanMoveDown = false;
        
        m_RegionPos = m_Min = m_Max = m_trans.anchoredPosition;
        // Each case checks the cells the footprint would enter on a one-cell step in each
        // direction. The range check comes first so the index stays inside the 4x5 array.
        switch (m_Type)
        {
            // Type 0 is one column wide and two rows tall. A side step needs both cells of the
            // neighbouring column, and a step up needs the single cell above. A step down needs
            // row m_PosY + 2, which is why m_PosY must be below 3.
            case 0:
                int downY = m_PosY + 1;
                if (m_PosX > 0)
                {
                    int x = m_PosX - 1;
                    if (m_Mission.m_Checkerboard[x, m_PosY] && m_Mission.m_Checkerboard[x, downY])
                    {
                        // In canvas space, left lowers x and down lowers y, so left and down steps
                        // extend m_Min while right and up steps extend m_Max.
                        m_Min.x -= 75;
                        m_CanMoveLeft = true;
                    }
                }
                if (m_PosX < 3)
                {
                    int x = m_PosX + 1;
                    if (m_Mission.m_Checkerboard[x, m_PosY] && m_Mission.m_Checkerboard[x, downY])
                    {
                        m_Max.x += 75;
                        m_CanMoveRight = true;
                    }
                }
                if (m_PosY > 0)
                {
                    int y = m_PosY - 1;
                    if (m_Mission.m_Checkerboard[m_PosX, y])
                    {
                        m_Max.y += 75;
                        m_CanMoveUp = true;
                    }
                }
                if (m_PosY < 3)
                {
                    int y = m_PosY + 2;
                    if (m_Mission.m_Checkerboard[m_PosX, y])
                    {
                        m_Min.y -= 75;
                        m_CanMoveDown = true;
                    }
                }
                break;
            // Type 1 is two by two. A right step checks column m_PosX + 2, so m_PosX must be below
            // 2. Vertical steps need both columns of the row above, or both columns of row m_PosY
            // + 2.
            case 1:
                int rightX = m_PosX + 1;
                downY = m_PosY + 1;
                if (m_PosX > 0)
                {
                    int x = m_PosX - 1;
                    if (m_Mission.m_Checkerboard[x, m_PosY] && m_Mission.m_Checkerboard[x, downY])
                    {
                        m_Min.x -= 75;
                        m_CanMoveLeft = true;
                    }
                }
                if (m_PosX < 2)
                {
                    int x = m_PosX + 2;
                    if (m_Mission.m_Checkerboard[x, m_PosY] && m_Mission.m_Checkerboard[x, downY])
                    {
                        m_Max.x += 75;
                        m_CanMoveRight = true;
                    }
                }
                if (m_PosY > 0)
                {
                    int y = m_PosY - 1;
                    if (m_Mission.m_Checkerboard[m_PosX, y] && m_Mission.m_Checkerboard[rightX, y])
                    {
                        m_Max.y += 75;
                        m_CanMoveUp = true;
                    }
                }
                if (m_PosY < 3)
                {
                    int y = m_PosY + 2;
                    if (m_Mission.m_Checkerboard[m_PosX, y] && m_Mission.m_Checkerboard[rightX, y])
                    {
                        m_Min.y -= 75;
                        m_CanMoveDown = true;
                    }
                }
                break;
            // Type 2 is two columns wide and one row tall. A side step checks the one cell past
            // either end. A vertical step checks both cells of the row above or below, so a step
            // down is possible while m_PosY is at most 3.
            case 2:
                rightX = m_PosX + 1;
                if (m_PosX > 0)
                {
                    int x = m_PosX - 1;
                    if (m_Mission.m_Checkerboard[x, m_PosY])
                    {
                        m_Min.x -= 75;
                        m_CanMoveLeft = true;
                    }
                }
                if (m_PosX < 2)
                {
                    int x = m_PosX + 2;
                    if (m_Mission.m_Checkerboard[x, m_PosY])
                    {
                        m_Max.x += 75;
                        m_CanMoveRight = true;
                    }
                }
                if (m_PosY > 0)
                {
                    int y = m_PosY - 1;
                    if (m_Mission.m_Checkerboard[m_PosX, y] && m_Mission.m_Checkerboard[rightX, y])
                    {
                        m_Max.y += 75;
                        m_CanMoveUp = true;
                    }
                }
                if (m_PosY < 4)
                {
                    int y = m_PosY + 1;
                    if (m_Mission.m_Checkerboard[m_PosX, y] && m_Mission.m_Checkerboard[rightX, y])
                    {
                        m_Min.y -= 75;
                        m_CanMoveDown = true;
                    }
                }
                break;
            // Type 3 covers a single cell and needs only that cell's neighbour in each direction.
            // Example: a piece at (0,4) with [1,4] true and [0,3] false opens only the right step,
            // so m_Max.x becomes the start x + 75.
            case 3:
                if (m_PosX > 0)
                {
                    int x = m_PosX - 1;
                    if (m_Mission.m_Checkerboard[x, m_PosY])
                    {
                        m_Min.x -= 75;
                        m_CanMoveLeft = true;
                    }
                }
                if (m_PosX < 3)
                {
                    int x = m_PosX + 1;
                    if (m_Mission.m_Checkerboard[x, m_PosY])
                    {
                        m_Max.x += 75;
                        m_CanMoveRight = true;
                    }
                }
                if (m_PosY > 0)
                {
                    int y = m_PosY - 1;
                    if (m_Mission.m_Checkerboard[m_PosX, y])
                    {
                        m_Max.y += 75;
                        m_CanMoveUp = true;
                    }
                }
                if (m_PosY < 4)
                {
                    int y = m_PosY + 1;
                    if (m_Mission.m_Checkerboard[m_PosX, y])
                    {
                        m_Min.y -= 75;
                        m_CanMoveDown = true;
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Divides the screen-pixel delta by the canvas scale factor to get canvas units, adds it to
    /// the running position, then clamps that position to the box set in OnBeginDrag.
    /// </summary>
    public override void OnDrag(PointerEventData eventData)
    {
        m_MovePos += eventData.delta / UIRoot.Instance.m_Canvas.scaleFactor;
        m_MovePos.x = Mathf.Clamp(m_MovePos.x, m_Min.x, m_Max.x);
        m_MovePos.y = Mathf.Clamp(m_MovePos.y, m_Min.y, m_Max.y);
        // The axis lock is decided from where the piece was drawn on the previous call, not from
        // the new pointer position.
        Vector2 subPos = m_trans.anchoredPosition - m_RegionPos;

        float absX = Mathf.Abs(subPos.x);
        float absY = Mathf.Abs(subPos.y);
        // Inside a 5-unit dead zone the piece follows both axes. Once it leaves, it is held to
        // whichever axis its offset is larger on, and the other axis is pinned to the start.
        // Example: an offset of (12, 4) means the next call moves the piece only along x.
        if (absX < 5 && absY < 5)
        {
            m_trans.anchoredPosition = m_MovePos;
        }
        else
        {
            if (absX > absY) m_trans.anchoredPosition = new Vector2(m_MovePos.x, m_RegionPos.y);
            else m_trans.anchoredPosition = new Vector2(m_RegionPos.x, m_MovePos.y);
        }
    }
    /// <summary>
    /// Turns the final offset into at most one one-cell step, then updates both the board and the
    /// drawn position.
    /// </summary>
    public override void OnEndDrag(PointerEventData eventData)
    {
        Vector2 subPos = m_trans.anchoredPosition - m_RegionPos;
        
        float absX = Mathf.Abs(subPos.x);
        float absY = Mathf.Abs(subPos.y);
        // A release within 5 units on both axes counts as no move and puts the piece back at its
        // start.
        if (absX < 5 && absY < 5)
        {
            m_trans.anchoredPosition = m_RegionPos;
            return;
        }
        
        bool isMoveLeft = false;
        bool isMoveRight = false;
        bool isMoveUp = false;
        bool isMoveDown = false;
        // The axis with the larger offset is tried first. If that direction was not open, the sign
        // of the other axis picks a fallback. Because OnDrag clamps to open directions, an offset
        // past 5 units can only point toward a step that was open at drag start.
        if (absX > absY)
        {
            if (subPos.x < 0) isMoveLeft = m_CanMoveLeft;
            else isMoveRight = m_CanMoveRight;

            if(!isMoveLeft && !isMoveRight)
            {
                if (subPos.y < 0) isMoveDown = m_CanMoveDown;
                else isMoveUp = m_CanMoveUp;
            }
        }
        else
        {
            if (subPos.y < 0) isMoveDown = m_CanMoveDown;
            else isMoveUp = m_CanMoveUp;

            if(!isMoveDown && !isMoveUp)
            {
                if (subPos.x < 0) isMoveLeft = m_CanMoveLeft;
                else isMoveRight = m_CanMoveRight;
            }
        }

        // Each step sets the vacated cells to true, moves m_PosX/m_PosY, then sets the newly
        // covered cells to false. The index arithmetic after the move is relative to the new
        // corner, so this order matters. The drawn position snaps to exactly 75 units from
        // m_RegionPos, dropping any partial drag offset.
        switch (m_Type)
        {
            case 0:
                if (isMoveLeft)
                {
                    // Side steps of type 0 free one whole column of two cells and fill the next
                    // one.
                    m_Mission.m_Checkerboard[m_PosX, m_PosY + 1] = m_Mission.m_Checkerboard[m_PosX, m_PosY] = true;
                    m_PosX --;
                    m_Mission.m_Checkerboard[m_PosX, m_PosY + 1] = m_Mission.m_Checkerboard[m_PosX, m_PosY] = false;
                    m_trans.anchoredPosition = new Vector2(m_RegionPos.x - 75f, m_RegionPos.y);
                }
                else if (isMoveRight)
                {
                    m_Mission.m_Checkerboard[m_PosX, m_PosY + 1] = m_Mission.m_Checkerboard[m_PosX, m_PosY] = true;
                    m_PosX += 1;
                    m_Mission.m_Checkerboard[m_PosX, m_PosY + 1] = m_Mission.m_Checkerboard[m_PosX, m_PosY] = false;
                    m_trans.anchoredPosition = new Vector2(m_RegionPos.x + 75f, m_RegionPos.y);
                }
                else if (isMoveUp)
                {
                    // A step up frees the lower cell (the old m_PosY + 1) and fills the new top
                    // cell. A step down frees the old top cell and fills the new lower cell at
                    // m_PosY + 1.
                    m_Mission.m_Checkerboard[m_PosX, m_PosY + 1] = true;
                    m_PosY --;
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = false;
                    m_trans.anchoredPosition = new Vector2(m_RegionPos.x, m_RegionPos.y + 75f);
                }
                else if (isMoveDown)
                {
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = true;
                    m_PosY += 1;
                    m_Mission.m_Checkerboard[m_PosX, m_PosY + 1] = false;
                    m_trans.anchoredPosition = new Vector2(m_RegionPos.x, m_RegionPos.y - 75f);
                }
                break;
            case 1:
                if (isMoveLeft)
                {
                    // Example: the 2x2 piece at (1,2) stepping left frees [2,2] and [2,3], moves
                    // to (0,2), and fills [0,2] and [0,3].
                    m_Mission.m_Checkerboard[m_PosX + 1, m_PosY + 1] = m_Mission.m_Checkerboard[m_PosX + 1, m_PosY] = true;
                    m_PosX--;
                    m_Mission.m_Checkerboard[m_PosX, m_PosY + 1] = m_Mission.m_Checkerboard[m_PosX, m_PosY] = false;
                    m_trans.anchoredPosition = new Vector2(m_RegionPos.x - 75f, m_RegionPos.y);
                }
                else if (isMoveRight)
                {
                    m_Mission.m_Checkerboard[m_PosX, m_PosY + 1] = m_Mission.m_Checkerboard[m_PosX, m_PosY] = true;
                    m_PosX ++;
                    m_Mission.m_Checkerboard[m_PosX + 1, m_PosY + 1] = m_Mission.m_Checkerboard[m_PosX + 1, m_PosY] = false;
                    m_trans.anchoredPosition = new Vector2(m_RegionPos.x + 75f, m_RegionPos.y);
                }
                else if (isMoveUp)
                {
                    m_Mission.m_Checkerboard[m_PosX, m_PosY + 1] = m_Mission.m_Checkerboard[m_PosX + 1, m_PosY + 1] = true;
                    m_PosY --;
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = m_Mission.m_Checkerboard[m_PosX + 1, m_PosY] = false;
                    m_trans.anchoredPosition = new Vector2(m_RegionPos.x, m_RegionPos.y + 75f);
                }
                else if (isMoveDown)
                {
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = m_Mission.m_Checkerboard[m_PosX + 1, m_PosY] = true;
                    m_PosY ++;
                    m_Mission.m_Checkerboard[m_PosX, m_PosY + 1] = m_Mission.m_Checkerboard[m_PosX + 1, m_PosY + 1] = false;
                    m_trans.anchoredPosition = new Vector2(m_RegionPos.x, m_RegionPos.y - 75f);
                }
                // This runs after the step, so the mission reads the updated m_PosX/m_PosY.
                m_Mission.ChargeCaoCaoEscape();
                break;
            case 2:
                if (isMoveLeft)
                {
                    // A step left frees the right-hand cell (the old m_PosX + 1) and fills the new
                    // left cell. A step right frees the old left cell and fills the new m_PosX +
                    // 1.
                    m_Mission.m_Checkerboard[m_PosX + 1, m_PosY] = true;
                    m_PosX --;
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = false;
                    m_trans.anchoredPosition = new Vector2(m_RegionPos.x - 75f, m_RegionPos.y);
                }
                else if (isMoveRight)
                {
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = true;
                    m_PosX ++;
                    m_Mission.m_Checkerboard[m_PosX + 1, m_PosY] = false;
                    m_trans.anchoredPosition = new Vector2(m_RegionPos.x + 75f, m_RegionPos.y);
                }
                else if (isMoveUp)
                {
                    // Vertical steps of type 2 free and fill both cells of a row at once.
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = m_Mission.m_Checkerboard[m_PosX + 1, m_PosY] = true;
                    m_PosY --;
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = m_Mission.m_Checkerboard[m_PosX + 1, m_PosY] = false;
                    m_trans.anchoredPosition = new Vector2(m_RegionPos.x, m_RegionPos.y + 75f);
                }
                else if (isMoveDown)
                {
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = m_Mission.m_Checkerboard[m_PosX + 1, m_PosY] = true;
                    m_PosY ++;
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = m_Mission.m_Checkerboard[m_PosX + 1, m_PosY] = false;
                    m_trans.anchoredPosition = new Vector2(m_RegionPos.x, m_RegionPos.y - 75f);
                }
                break;
            case 3:
                if (isMoveLeft)
                {
                    // Type 3 frees its single cell and fills the neighbour in the chosen
                    // direction.
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = true;
                    m_PosX --;
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = false;
                    m_trans.anchoredPosition = new Vector2(m_RegionPos.x - 75f, m_RegionPos.y);
                }
                else if (isMoveRight)
                {
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = true;
                    m_PosX ++;
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = false;
                    m_trans.anchoredPosition = new Vector2(m_RegionPos.x + 75f, m_RegionPos.y);
                }
                else if (isMoveUp)
                {
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = true;
                    m_PosY --;
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = false;
                    m_trans.anchoredPosition = new Vector2(m_RegionPos.x, m_RegionPos.y + 75f);
                }
                else if (isMoveDown)
                {
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = true;
                    m_PosY ++;
                    m_Mission.m_Checkerboard[m_PosX, m_PosY] = false;
                    m_trans.anchoredPosition = new Vector2(m_RegionPos.x, m_RegionPos.y - 75f);
                }
                break;
        }
    }
}
