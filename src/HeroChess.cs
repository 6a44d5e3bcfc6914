/*
 * Moves one block of a sliding-block puzzle on a grid of four columns (x 0 to 3) and five rows (y
 * 0 to 4). In that grid, m_BagPop.m_Checkerboard[x, y] is true for an empty cell and false for a
 * covered one. OnBeginDrag checks the cells next to the block and opens a clamp range of one
 * 75-unit step in each free direction. OnDrag keeps the block inside that range and locks it to
 * one axis. OnEndDrag picks one direction, frees the cells the block leaves, covers the ones it
 * enters and snaps it a full step. Grid y grows downward while anchoredPosition.y grows upward, so
 * a move up decrements m_NowPosY and adds 75.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Each instance is one block, and all blocks share the m_Checkerboard of m_BagPop, so every move
/// must write back exactly the cells it vacates and fills.
/// </summary>
public class HeroChess : DragBase, IEndDragHandler
{
    /// <summary>
    /// Owner of the shared m_Checkerboard; it is also told, through ChargeCaoCaoEscape, when the
    /// 2x2 block is released.
    /// </summary>
    public M4Box m_BagPop;
    public Vector2 m_RegionPos;//简易棋盘所处坐标
    public int m_RegionX;//记录简易棋盘的位置
    public int m_RegionY;
    /// <summary>
    /// Shape code, as the cell checks below show: 0 is one wide and two tall, 1 is two by two, 2 is
    /// two wide and one tall, 3 is a single cell.
    /// </summary>
    public int m_Type;
    /// <summary>
    /// Top-left cell the block covers; its other cells are found by adding 1 to x and/or y
    /// according to m_Type.
    /// </summary>
    public int m_NowPosX;//当前处于棋盘的实际位置
    public int m_NowPosY;//对应布局的数组

    /// <summary>
    /// Set in OnBeginDrag from the board as it was at that moment and only read in OnEndDrag, so
    /// the board is not checked again on release.
    /// </summary>
    private bool m_CanMoveLeft;//左移动
    private bool m_CanMoveRight;//右移动
    private bool m_CanMoveUp;//上移动
    private bool m_CanMoveDown;//下移动
    /// <summary>
    /// Anchored position at drag start; OnDrag measures displacement from it and OnEndDrag snaps to
    /// it plus or minus 75.
    /// </summary>
    private Vector2 m_Pos;//记录当前位置
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        m_CanMoveLeft = false;
        m_CanMoveRight = false;
        m_CanMoveUp = false;
        m_CanMoveDown = false;
        // Min and max start equal to the current position, so any direction not opened below has a
        // zero-width clamp range and OnDrag cannot move the block that way.
        m_Pos = m_Min = m_Max = m_trans.anchoredPosition;
        switch (m_Type)
        {
            case 0:
                // Type 0 covers (x, y) and (x, y+1), so a sideways move needs both cells of the
                // neighbouring column empty, while a vertical move needs only the cell above the
                // top or the one below the bottom (y+2).
                int checkY = m_NowPosY + 1;//需要判断的Y轴
                if (m_NowPosX > 0)
                {
                    int checkX = m_NowPosX - 1;
                    if (m_BagPop.m_Checkerboard[checkX, m_NowPosY] && m_BagPop.m_Checkerboard[checkX, checkY])
                    {
                        m_Min.x -= 75;
                        m_CanMoveLeft = true;
                    }
                }
                // x < 3 keeps x+1 inside the four columns.
                if (m_NowPosX < 3)
                {
                    int checkX = m_NowPosX + 1;
                    if (m_BagPop.m_Checkerboard[checkX, m_NowPosY] && m_BagPop.m_Checkerboard[checkX, checkY])
                    {
                        m_Max.x += 75;
                        m_CanMoveRight = true;
                    }
                }

                if (m_NowPosY > 0)
                {
                    int checkY2 = m_NowPosY - 1;
                    if (m_BagPop.m_Checkerboard[m_NowPosX, checkY2])
                    {
                        m_Max.y += 75;
                        m_CanMoveUp = true;
                    }
                }
                // y < 3 keeps y+2 inside the five rows; at y = 3 the block already fills rows 3
                // and 4.
                if (m_NowPosY < 3)
                {
                    int checkY2 = m_NowPosY + 2;
                    if (m_BagPop.m_Checkerboard[m_NowPosX, checkY2])
                    {
                        m_Min.y -= 75;
                        m_CanMoveDown = true;
                    }
                }
                break;
            case 1:
                // Type 1 covers columns x and x+1 and rows y and y+1; checkX2 is its right column,
                // tested together with x for vertical moves.
                int checkX2 = m_NowPosX + 1;//需要判断的X轴
                checkY = m_NowPosY + 1;//需要判断的Y轴
                if (m_NowPosX > 0)
                {
                    int checkX = m_NowPosX - 1;
                    if (m_BagPop.m_Checkerboard[checkX, m_NowPosY] && m_BagPop.m_Checkerboard[checkX, checkY])
                    {
                        m_Min.x -= 75;
                        m_CanMoveLeft = true;
                    }
                }
                // At x = 2 the block already reaches column 3, so only x < 2 can test column x+2.
                if (m_NowPosX < 2)
                {
                    int checkX = m_NowPosX + 2;
                    if (m_BagPop.m_Checkerboard[checkX, m_NowPosY] && m_BagPop.m_Checkerboard[checkX, checkY])
                    {
                        m_Max.x += 75;
                        m_CanMoveRight = true;
                    }
                }

                if (m_NowPosY > 0)
                {
                    int checkY2 = m_NowPosY - 1;
                    if (m_BagPop.m_Checkerboard[m_NowPosX, checkY2] && m_BagPop.m_Checkerboard[checkX2, checkY2])
                    {
                        m_Max.y += 75;
                        m_CanMoveUp = true;
                    }
                }
                if (m_NowPosY < 3)
                {
                    int checkY2 = m_NowPosY + 2;
                    if (m_BagPop.m_Checkerboard[m_NowPosX, checkY2] && m_BagPop.m_Checkerboard[checkX2, checkY2])
                    {
                        m_Min.y -= 75;
                        m_CanMoveDown = true;
                    }
                }
                break;
            case 2:
                // Type 2 covers (x, y) and (x+1, y): a sideways move tests one cell, a vertical
                // move tests both cells of the row above or below.
                checkX2 = m_NowPosX + 1;//需要判断的X轴
                if (m_NowPosX > 0)
                {
                    int checkX = m_NowPosX - 1;
                    if (m_BagPop.m_Checkerboard[checkX, m_NowPosY])
                    {
                        m_Min.x -= 75;
                        m_CanMoveLeft = true;
                    }
                }
                if (m_NowPosX < 2)
                {
                    int checkX = m_NowPosX + 2;
                    if (m_BagPop.m_Checkerboard[checkX, m_NowPosY])
                    {
                        m_Max.x += 75;
                        m_CanMoveRight = true;
                    }
                }

                if (m_NowPosY > 0)
                {
                    int checkY2 = m_NowPosY - 1;
                    if (m_BagPop.m_Checkerboard[m_NowPosX, checkY2] && m_BagPop.m_Checkerboard[checkX2, checkY2])
                    {
                        m_Max.y += 75;
                        m_CanMoveUp = true;
                    }
                }
                // The block is one row tall, so y < 4 keeps y+1 inside the grid; at y = 3 the
                // tested cell is in row 4.
                if (m_NowPosY < 4)
                {
                    int checkY2 = m_NowPosY + 1;
                    if (m_BagPop.m_Checkerboard[m_NowPosX, checkY2] && m_BagPop.m_Checkerboard[checkX2, checkY2])
                    {
                        m_Min.y -= 75;
                        m_CanMoveDown = true;
                    }
                }
                break;
            case 3:
                // Type 3 fills one cell, so each direction tests one neighbour.
                if (m_NowPosX > 0)
                {
                    int checkX = m_NowPosX - 1;
                    if (m_BagPop.m_Checkerboard[checkX, m_NowPosY])
                    {
                        m_Min.x -= 75;
                        m_CanMoveLeft = true;
                    }
                }
                if (m_NowPosX < 3)
                {
                    int checkX = m_NowPosX + 1;
                    if (m_BagPop.m_Checkerboard[checkX, m_NowPosY])
                    {
                        m_Max.x += 75;
                        m_CanMoveRight = true;
                    }
                }
                if (m_NowPosY > 0)
                {
                    int checkY2 = m_NowPosY - 1;
                    if (m_BagPop.m_Checkerboard[m_NowPosX, checkY2])
                    {
                        m_Max.y += 75;
                        m_CanMoveUp = true;
                    }
                }
                if (m_NowPosY < 4)
                {
                    int checkY2 = m_NowPosY + 1;
                    if (m_BagPop.m_Checkerboard[m_NowPosX, checkY2])
                    {
                        m_Min.y -= 75;
                        m_CanMoveDown = true;
                    }
                }
                break;
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        // eventData.delta is in screen pixels; dividing by the canvas scale factor turns it into
        // anchoredPosition units before clamping to the one-step range.
        m_MovePos += eventData.delta / UIRoot.Instance.m_Canvas.scaleFactor;
        m_MovePos.x = Mathf.Clamp(m_MovePos.x, m_Min.x, m_Max.x);
        m_MovePos.y = Mathf.Clamp(m_MovePos.y, m_Min.y, m_Max.y);
        // The axis lock uses the displacement from before this frame's update: within 5 units of
        // the start both axes follow the pointer, beyond that only the larger one does, e.g. a
        // displacement of (30, 10) keeps y at m_Pos.y.
        Vector2 movePos = m_trans.anchoredPosition - m_Pos;
        var absx = Mathf.Abs(movePos.x);
        var absy = Mathf.Abs(movePos.y);
        if (absx < 5 && absy < 5) m_trans.anchoredPosition = m_MovePos;
        else if (absx > absy) m_trans.anchoredPosition = new Vector2(m_MovePos.x, m_Pos.y);
        else m_trans.anchoredPosition = new Vector2(m_Pos.x, m_MovePos.y);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        Vector2 movePos = m_trans.anchoredPosition - m_Pos;
        var absx = Mathf.Abs(movePos.x);
        var absy = Mathf.Abs(movePos.y);
        // A release within 5 units on both axes counts as no move: the block snaps back and the
        // board is not touched.
        if (absx < 5 && absy < 5)
        {
            m_trans.anchoredPosition = m_Pos;
            return;
        }
        bool moveLeft = false;
        bool moveRight = false;
        bool moveUp = false;
        bool moveDown = false;
        // The larger axis of the displacement is tried first; if the block may not move that way,
        // the sign on the other axis picks a direction there, so at most one of the four flags
        // ends up true.
        if (absx > absy)
        {
            if (movePos.x < 0)
            {
                moveLeft = m_CanMoveLeft;
            }
            else
            {
                moveRight = m_CanMoveRight;
            }
            if (!moveLeft && !moveRight)
            {
                if (movePos.y < 0)
                {
                    moveDown = m_CanMoveDown;
                }
                else
                {
                    moveUp = m_CanMoveUp;
                }
            }
        }
        else
        {
            if (movePos.y < 0)
            {
                moveDown = m_CanMoveDown;
            }
            else
            {
                moveUp = m_CanMoveUp;
            }
            if (!moveDown && !moveUp)
            {
                if (movePos.x < 0)
                {
                    moveLeft = m_CanMoveLeft;
                }
                else
                {
                    moveRight = m_CanMoveRight;
                }
            }
        }

        // Each branch marks the vacated cells true, shifts m_NowPosX or m_NowPosY, then marks the
        // newly covered cells false; cells the block keeps are not touched.
        switch (m_Type)
        {
            case 0:
                if (moveLeft)
                {
                    // Example for type 0 at (2, 1) moving left: (2,1) and (2,2) become true,
                    // m_NowPosX becomes 1, then (1,1) and (1,2) become false.
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] =
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY + 1] = true;

                    m_NowPosX--;
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] =
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY + 1] = false;
                    // The snap is taken from m_Pos, not from the dragged position, so the block
                    // always lands a whole step from where it started.
                    m_trans.anchoredPosition = new Vector2(m_Pos.x - 75, m_Pos.y);
                }
                else if (moveRight)
                {
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] =
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY + 1] = true;

                    m_NowPosX++;
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] =
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY + 1] = false;

                    m_trans.anchoredPosition = new Vector2(m_Pos.x + 75, m_Pos.y);
                }
                else if (moveUp)
                {
                    // Moving up frees only the bottom cell (y+1) and, after the decrement, fills
                    // the new top cell; moving down frees the top cell and fills y+1 of the new
                    // position, which is the old y+2.
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY + 1] = true;

                    m_NowPosY--;
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] = false;

                    m_trans.anchoredPosition = new Vector2(m_Pos.x, m_Pos.y + 75);
                }
                else if (moveDown)
                {
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] = true;

                    m_NowPosY++;
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY + 1] = false;

                    m_trans.anchoredPosition = new Vector2(m_Pos.x, m_Pos.y - 75);
                }
                break;
            case 1:
                if (moveLeft)
                {
                    // Moving left frees the right column (x+1) and fills the new left column;
                    // moving right frees column x and fills the new x+1.
                    m_BagPop.m_Checkerboard[m_NowPosX + 1, m_NowPosY] =
                    m_BagPop.m_Checkerboard[m_NowPosX + 1, m_NowPosY + 1] = true;

                    m_NowPosX--;
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] =
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY + 1] = false;

                    m_trans.anchoredPosition = new Vector2(m_Pos.x - 75, m_Pos.y);
                }
                else if (moveRight)
                {
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] =
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY + 1] = true;

                    m_NowPosX++;
                    m_BagPop.m_Checkerboard[m_NowPosX + 1, m_NowPosY] =
                    m_BagPop.m_Checkerboard[m_NowPosX + 1, m_NowPosY + 1] = false;

                    m_trans.anchoredPosition = new Vector2(m_Pos.x + 75, m_Pos.y);
                }
                else if (moveUp)
                {
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY + 1] =
                    m_BagPop.m_Checkerboard[m_NowPosX + 1, m_NowPosY + 1] = true;

                    m_NowPosY--;
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] =
                    m_BagPop.m_Checkerboard[m_NowPosX + 1, m_NowPosY] = false;

                    m_trans.anchoredPosition = new Vector2(m_Pos.x, m_Pos.y + 75);
                }
                else if (moveDown)
                {
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] =
                    m_BagPop.m_Checkerboard[m_NowPosX + 1, m_NowPosY] = true;

                    m_NowPosY++;
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY + 1] =
                    m_BagPop.m_Checkerboard[m_NowPosX + 1, m_NowPosY + 1] = false;

                    m_trans.anchoredPosition = new Vector2(m_Pos.x, m_Pos.y - 75);
                }
                // Called after every release of the 2x2 block that passed the 5-unit check,
                // whether or not a move was made.
                m_BagPop.ChargeCaoCaoEscape();
                break;
            case 2:
                if (moveLeft)
                {
                    // Moving left frees the right cell x+1 and fills the new left cell; moving
                    // right does the mirror.
                    m_BagPop.m_Checkerboard[m_NowPosX + 1, m_NowPosY] = true;

                    m_NowPosX--;
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] = false;

                    m_trans.anchoredPosition = new Vector2(m_Pos.x - 75, m_Pos.y);
                }
                else if (moveRight)
                {
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] = true;

                    m_NowPosX++;
                    m_BagPop.m_Checkerboard[m_NowPosX + 1, m_NowPosY] = false;

                    m_trans.anchoredPosition = new Vector2(m_Pos.x + 75, m_Pos.y);
                }
                else if (moveUp)
                {
                    // Vertical moves of this block shift both cells of its row.
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] =
                    m_BagPop.m_Checkerboard[m_NowPosX + 1, m_NowPosY] = true;

                    m_NowPosY--;
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] =
                    m_BagPop.m_Checkerboard[m_NowPosX + 1, m_NowPosY] = false;

                    m_trans.anchoredPosition = new Vector2(m_Pos.x, m_Pos.y + 75);
                }
                else if (moveDown)
                {
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] =
                    m_BagPop.m_Checkerboard[m_NowPosX + 1, m_NowPosY] = true;

                    m_NowPosY++;
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] =
                    m_BagPop.m_Checkerboard[m_NowPosX + 1, m_NowPosY] = false;

                    m_trans.anchoredPosition = new Vector2(m_Pos.x, m_Pos.y - 75);
                }
                break;
            case 3:
                if (moveLeft)
                {
                    // A single-cell block frees its one cell and fills one neighbour.
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] = true;

                    m_NowPosX--;
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] = false;

                    m_trans.anchoredPosition = new Vector2(m_Pos.x - 75, m_Pos.y);
                }
                else if (moveRight)
                {
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] = true;

                    m_NowPosX++;
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] = false;

                    m_trans.anchoredPosition = new Vector2(m_Pos.x + 75, m_Pos.y);
                }
                else if (moveUp)
                {
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] = true;

                    m_NowPosY--;
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] = false;

                    m_trans.anchoredPosition = new Vector2(m_Pos.x, m_Pos.y + 75);
                }
                else if (moveDown)
                {
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] = true;

                    m_NowPosY++;
                    m_BagPop.m_Checkerboard[m_NowPosX, m_NowPosY] = false;

                    m_trans.anchoredPosition = new Vector2(m_Pos.x, m_Pos.y - 75);
                }
                break;
        }
    }
    /// <summary>
    /// 当执行撤销时 重置
    /// </summary>
    public void ResetInfo()
    {
        // Restores the start cell and position, and m_Pos too, so a later snap is measured from
        // the start; m_Checkerboard is not changed here.
        m_NowPosX = m_RegionX;
        m_NowPosY = m_RegionY;
        m_trans.anchoredPosition = m_Pos = m_RegionPos;
    }
}
