/*
 * Turns a drag across a 3-by-3 grid of points into a spell choice on an M5SpellPaper. GetPos snaps
 * a screen point to grid coordinates from -1 to 1 on each axis. OnBeginDrag anchors the line at
 * the first point. OnDrag adds one letter for each new segment between neighbouring points and
 * extends the LineRenderer. OnEndDrag compares the collected letters with each key, then resets.
 * Drawing only starts while the bag has M10RedPen selected, and m_StartDraw gates the other two
 * handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class DrawSpell : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public M5SpellPaper m_BagPop;

    public LineRenderer m_Line;
    public Vector2[] m_PointPos;

    public RectTransform m_LineTrans;

    public RectTransform m_Trans;

    private int m_preX;
    private int m_preY;
    /// <summary>
    /// Number of the previous point, from 1 to 9 counted row by row from the top-left, given by pos
    /// = x + 2 + (-y + 1) * 3. For example, (-1, 1) gives 1 and (1, -1) gives 9.
    /// </summary>
    private int m_prePos;
    /// <summary>
    /// Letters of the segments drawn so far. Its length is also the index of the line's last
    /// position.
    /// </summary>
    private string m_myKey = string.Empty;

    /// <summary>
    /// Accepted spells. The index of the matched entry is passed to InitSpell. Matching ignores
    /// order, so each entry acts as a set of segments.
    /// </summary>
    private string[] m_Key = new string[] { "agirtsjb", "agchmo", "dfkq", "bchijmrt", "aghmst" };

    /// <summary>
    /// Maps the product of a segment's two point numbers to its letter. The product does not depend
    /// on direction, so 1 to 2 and 2 to 1 both give 2, which is "a". The twenty entries cover every
    /// horizontal, vertical and diagonal neighbour pair, each with a distinct product.
    /// </summary>
    private Dictionary<int, string> m_Values = new Dictionary<int, string>()
    {
        {2,"a"},
        {4,"b"},
        {5,"c"},
        {8,"d"},
        {10,"e"},
        {12,"f"},
        {6,"g"},
        {15,"h"},
        {18,"i" },
        {28,"j" },
        {32,"k" },
        {20,"l" },
        {35,"m" },
        {40,"n" },
        {45,"o" },
        {30,"p" },
        {48,"q" },
        {54,"r" },
        {56,"s" },
        {72,"t" },
    };

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).IsSelect("M10RedPen"))
        {
            return;
        }

        int x, y;
        if (GetPos(eventData.position, out x, out y))
        {
            m_preX = x;
            m_preY = y;
            // Grid points are 150 units apart horizontally and 100 vertically, the same spacing
            // OnDrag uses for new line vertices.
            m_LineTrans.anchoredPosition = new Vector2(x * 150, y * 100);
            m_prePos = m_preX + 2 + (-m_preY + 1) * 3;
            m_StartDraw = true;
        }
    }

    private bool m_StartDraw;
    public void OnDrag(PointerEventData eventData)
    {
        if (!m_StartDraw)
        {
            return;
        }
        int x, y;
        if (GetPos(Input.mousePosition, out x, out y))
        {
            int dx = x - m_preX;
            int dy = y - m_preY;
            // Only a step to a neighbouring point counts, one along either axis or both; a stay
            // or a longer jump is rejected.
            if (Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy)) != 1)
            {
                return;
            }
            // Example: going from the centre point 5 to the bottom-right point 9 gives 45, which
            // is "o".
            int pos = x + 2 + (-y + 1) * 3;
            int value = pos * m_prePos;
            if (!m_Values.ContainsKey(value))
            {
                return;
            }
            string letter = m_Values[value];
            // A segment already in the key is ignored, so retracing a line adds nothing and the
            // key only holds distinct letters.
            if (m_myKey.Contains(letter))
            {
                return;
            }
            // The new vertex is the last one offset by the step in grid units, so positions stay
            // relative to where OnBeginDrag anchored the line.
            Vector3 newPos = m_Line.GetPosition(m_myKey.Length) + new Vector3(dx * 150,  dy * 100 , 0);
            m_preX = x;
            m_preY = y;
            m_prePos = pos;
            m_myKey += letter;
            // The count grows first so that index m_myKey.Length exists for SetPosition.
            m_Line.positionCount = m_myKey.Length + 1;
            m_Line.SetPosition(m_myKey.Length, newPos);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if(!m_StartDraw)
        {
            return;
        }
        int spellIndex = 0;
        bool isContains = false;
        for (; spellIndex < m_Key.Length; ++spellIndex)
        {
            // Because the drawn letters are distinct, equal length plus every drawn letter found
            // in the entry means the same set of segments in any order.
            if (m_myKey.Length == m_Key[spellIndex].Length)
            {
                for (int i = 0; i < m_myKey.Length; ++i)
                {
                    if (m_Key[spellIndex].Contains(m_myKey[i].ToString()))
                    {
                        isContains = true;
                    }
                    else
                    {
                        isContains = false;
                        break;
                    }
                }
                if (isContains)
                {
                    break;
                }
            }
        }
        // If nothing matched, spellIndex has run up to m_Key.Length, so it is only used when
        // isContains is set.
        if (isContains)
        {
            m_BagPop.InitSpell(spellIndex);
        }
        // The key and line reset for the next drag whether or not a spell matched.
        m_myKey = string.Empty;
        m_StartDraw = false;
        m_Line.positionCount = 1;
        m_Line.SetPositions(new Vector3[2]);
    }

    /// <summary>
    /// Snaps to a point only within ±25 units of the columns -150/0/150 and the rows 100/0/-100.
    /// </summary>
    public bool GetPos(Vector2 screenPos, out int x, out int y)
    {
        // Both outputs are 0 whenever false is returned.
        x = y = 0;
        Vector2 localPos;

        // Converts the screen point into m_Trans's local space through Camera.main. If that fails,
        // the method returns false.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Trans, screenPos, Camera.main, out localPos))
        {
            if (localPos.x > -175)
            {
                if (localPos.x < -125)
                {
                    x = -1;
                }
                else if (localPos.x > -25)
                {
                    if (localPos.x < 25)
                    {
                        x = 0;
                    }
                    else if (localPos.x > 125)
                    {
                        if (localPos.x < 175)
                        {
                            x = 1;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // Rows use the same ±25 bands around 100, 0 and -100. For example, y = 90 gives 1 and
            // y = 50 returns false.
            if (localPos.y < 125)
            {
                if (localPos.y > 75)
                {
                    y = 1;
                }
                else if (localPos.y < 25)
                {
                    if (localPos.y > -25)
                    {
                        y = 0;
                    }
                    else if (localPos.y < -75)
                    {
                        if (localPos.y > -125)
                        {
                            y = -1;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        return false;
    }
}
