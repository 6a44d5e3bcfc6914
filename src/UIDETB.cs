/*
 * Lets the player reveal or wipe a picture by dragging over it while a required bag item is
 * selected, and finishes the puzzle once enough of it is covered or cleared. InitTex builds a
 * working texture that starts as the opposite of the goal and hands it to the image material as
 * _RendTex. Pointer down stamps one brush mark, Update keeps stamping while the pointer is held,
 * and pointer up sums alpha to measure progress. On success the operation is saved, the item is
 * used, a same-named method on the current mission is invoked if one exists, and Complete shows
 * the end state and grants items; restoring a saved finish shows it and grants nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Sprites;
using UnityEngine.Rendering;
using UnityEngine.EventSystems;

public class UIDETB : OperationBase , IPointerDownHandler, IPointerUpHandler
{
    
    /// <summary>
    /// Picks the stamp used on pointer down only; strokes in Update always stamp with DrawDiamond.
    /// </summary>
    public enum DrawShape { Diamond, Circle }
    /// <summary>
    /// Draw copies source pixels into the working texture to reveal them; Eraser writes them with
    /// zero alpha.
    /// </summary>
    public enum DrawType { Eraser, Draw }
    protected delegate void DrawShapeDelegate(Vector2 position);
    protected delegate void DrawTypeDelegate(ref int x, ref int y, Color color);
    
    public DrawShape m_DrawShape=DrawShape.Circle;
    public DrawType m_DrawType;
    public Image m_Image;
    
    /// <summary>
    /// Source picture, replaced in InitTex by the sprite's texture; it is only read, for colours
    /// and for the alpha total, so it must be readable for GetPixel.
    /// </summary>
    public Texture2D m_regionTex;
    /// <summary>
    /// Working copy that strokes change; it has the source's size, RGBA32 and no mipmaps.
    /// </summary>
    protected Texture2D m_nowTex;
    protected RectTransform m_trans;
    protected Canvas m_canvas;

    protected bool m_isEnter;
    /// <summary>
    /// Brush radius in texture pixels, half of m_BrushScale.
    /// </summary>
    protected int m_radius;
    protected int m_halfRadius;
    /// <summary>
    /// Holds the squared radius, compared against i*i+j*j in DrawCircle.
    /// </summary>
    protected int m_sqrRadius;
    /// <summary>
    /// Sum of source alpha over all pixels, the denominator of the completion ratio.
    /// </summary>
    protected float m_maxAlpha;

    /// <summary>
    /// Texture pixels per local UI unit on each axis; a 512-wide texture on a 256-wide rect gives
    /// 2.
    /// </summary>
    protected Vector2 m_Ratio;
    protected Vector2 m_startPos=Vector2.zero;
    protected Vector2 m_endPos=Vector2.zero;
    /// <summary>
    /// Added to local points to move them from the pivot to the rect's lower-left corner before
    /// scaling to pixels.
    /// </summary>
    protected Vector2 m_halfSizedelta;
    protected DrawShapeDelegate m_DrawShapeMethod;
    protected DrawTypeDelegate m_DrawTypeMethod;

    protected Window_Bag m_Bag;

    public int m_BrushScale=80;
    public float m_CompleteRate=0.75f;

    public string m_FloatingText;
    public string[] m_GetItems;

    public override void Init()
    {
        base.Init();
        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        // A stored value of 1 skips brush setup and goes straight to the finished look, so no
        // textures are built.
        if (m_Value == 1)
        {
            Complete();
        }
        else
        {//初始化笔刷
            InitTex();
        }
    }
    
    public virtual void OnPointerDown(PointerEventData data)
    {
        // Strokes only start with the needed item selected; otherwise the optional hint text
        // floats up.
        if (m_Bag.IsSelect(m_NeedItemName))
        {
            // A stroke begins only when the screen point maps onto the rect's plane through the
            // canvas camera.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_trans, Input.mousePosition, m_canvas.worldCamera, out m_startPos))
            {
                m_DrawShapeMethod(m_startPos);
                m_isEnter = true;
            }
        }
        else if (!string.IsNullOrEmpty(m_FloatingText))
        {
            WindowManager.Instance.OpenWindow<Window_Common>(WindowName.Window_Common).ShowFloatingText(m_FloatingText);
        }
    }

    public virtual void OnPointerUp(PointerEventData data)
    {
        // Progress is measured only while the needed item is selected.
        if (!m_Bag.IsSelect(m_NeedItemName))
        {
            return;
        }
        m_isEnter = false;
        // Every pixel's alpha is summed on each release, so the cost grows with texture size.
        float all = 0;
        for (int i = 0; i < m_nowTex.width; i++)
        {
            for (int j = 0; j < m_nowTex.height; j++)
            {
                all += m_nowTex.GetPixel(i, j).a;
            }
        }
        if (m_DrawType == DrawType.Draw)
        {
            // Draw mode finishes when covered alpha passes the rate; with 0.75, more than 75% of
            // the source alpha must be painted.
            if (all / m_maxAlpha > m_CompleteRate)
            {
                GameDataManager.Instance.SaveOperationData(m_OperationName);
                m_Bag.UseItem(m_ItemDestroy);
                // Looks up a public method named after the operation on the current mission's
                // runtime type and calls it with no arguments when found.
                System.Reflection.MethodInfo method = MissionManager.Instance.m_MissionNow.GetType().GetMethod(m_OperationName);
                if (method != null)
                {
                    method.Invoke(MissionManager.Instance.m_MissionNow, null);
                }
                Complete();
            }
        }
        else
        {
            // Eraser mode finishes when what remains falls below 1 minus the rate; with 0.75,
            // under 25% of the source alpha left.
            if (all / m_maxAlpha < (1f - m_CompleteRate))
            {
                GameDataManager.Instance.SaveOperationData(m_OperationName);
                m_Bag.UseItem(m_ItemDestroy);
                System.Reflection.MethodInfo method = MissionManager.Instance.m_MissionNow.GetType().GetMethod(m_OperationName);
                if (method != null)
                {
                    method.Invoke(MissionManager.Instance.m_MissionNow, null);
                }
                Complete();
            }
        }
    }

    /// <summary>
    /// Stops input and Update, then shows the full picture (Draw) or hides the image (Eraser), and,
    /// unless Init restores a saved finish (m_Value 1), adds each item in m_GetItems to the bag.
    /// </summary>
    private void Complete()
    {
        m_Image.raycastTarget = false;
        enabled = false;
        if (m_DrawType == DrawType.Draw)
        {
            m_Image.material.SetTexture("_RendTex", m_regionTex);
        }
        else
        {
            m_Image.enabled = false;
        }
        if (m_GetItems != null && m_Value != 1)
        {
            Window_Bag BagWindow = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
            for (int i = 0; i < m_GetItems.Length; i++)
            {
                ItemInfo item;
                GameDataManager.Instance.GetItemInfo(m_GetItems[i], out item);
                BagWindow.GetItem(item, true, true);
            }
        }
    }
        
    public void InitTex()
    {
        // With the default brush of 80 this gives radius 40 and squared radius 1600.
        m_radius = m_BrushScale / 2;
        m_halfRadius = m_radius / 2;
        m_sqrRadius = m_radius*m_radius;
        m_trans = transform as RectTransform;
        m_halfSizedelta = m_trans.sizeDelta / 2;
        m_canvas = UIRoot.Instance.m_Canvas;
        if (m_DrawShape == DrawShape.Circle)
        {
            m_DrawShapeMethod = DrawCircle;
        }
        else
        {
            m_DrawShapeMethod = DrawDiamond;
        }
        // ReversalType fills the working texture with the opposite of the goal: Draw mode starts
        // from a transparent copy, Eraser mode from a full copy.
        DrawTypeDelegate ReversalType;
        if (m_DrawType == DrawType.Draw)
        {
            m_DrawTypeMethod = Draw;
            ReversalType = Eraser;
        }
        else
        {
            m_DrawTypeMethod = Eraser;
            ReversalType = Draw;
        }
        m_Image = GetComponent<Image>();
        m_regionTex = m_Image.sprite.texture;
        // Float division because sizeDelta is a float vector, so fractional ratios are kept.
        m_Ratio = new Vector2(m_regionTex.width / m_trans.sizeDelta.x, m_regionTex.height / m_trans.sizeDelta.y);
        m_nowTex = new Texture2D(m_regionTex.width, m_regionTex.height,TextureFormat.RGBA32,false);

        for (int i=0; i < m_regionTex.width; i++)
        {
            for (int j = 0; j < m_regionTex.height; j++)
            {
                Color color = m_regionTex.GetPixel(i, j);
                m_maxAlpha += color.a;
                // Every source pixel is visited here, both to total its alpha and to seed the
                // working texture.
                ReversalType(ref i, ref j, color);
            }
        }
        // Apply uploads the pixel changes so the material shows them; the same is done after every
        // stamp.
        m_nowTex.Apply();
        m_Image.material.SetTexture("_RendTex", m_nowTex);
    }

    protected void Update()
    {
        if (m_isEnter)
        {
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_trans, Input.mousePosition, m_canvas.worldCamera, out m_endPos))
            {
                // Stamps at the current point and at the midpoint with the previous one, so quick
                // drags leave fewer gaps between frames.
                DrawDiamond(m_endPos);
                var center = (m_startPos + m_endPos) / 2;
                DrawDiamond(center);
            }
            m_startPos = m_endPos;
        }
    }
    
    private void DrawCircle(Vector2 position)
    {
        // Example: local x of -100 on a 256-wide rect with ratio 2 gives (-100+128)*2 = 56.
        int x = (int)((position.x+m_halfSizedelta.x) * m_Ratio.x);
        int y = (int)((position.y + m_halfSizedelta.y) * m_Ratio.y);
        int posX, posY;
        for (int i = -m_radius; i <= m_radius; i++)
        {
            posX = x + i;
            if (posX >= m_nowTex.width)
            {
                // posX only grows in this loop, so the first column past the right edge ends it,
                // while negative columns are just skipped.
                break;
            }
            if (posX < 0)
            {
                continue;
            }
            for (int j = -m_radius; j <= m_radius; j++)
            {
                // Offsets outside the circle of radius m_radius are skipped, so only the disc is
                // painted.
                if (i*i+j*j> m_sqrRadius)
                {
                    continue;
                }
                posY = y + j;
                if (posY >= m_nowTex.height)
                {
                    break;
                }
                if (posY < 0)
                {
                    continue;
                }
                m_DrawTypeMethod(ref posX, ref posY, m_regionTex.GetPixel(posX, posY));
            }
        }
        m_nowTex.Apply();
        m_Image.material.SetTexture("_RendTex", m_nowTex);
    }

    private void DrawDiamond(Vector2 position)
    {
        // Same mapping as DrawCircle, but every pixel in the square of side 2r+1 around the point
        // is painted.
        int x = (int)((position.x + m_halfSizedelta.x) * m_Ratio.x);
        int y = (int)((position.y + m_halfSizedelta.y) * m_Ratio.y);
        int minX = x - m_radius;
        int maxX = x + m_radius;
        int minY = y - m_radius;
        int maxY = y + m_radius;
        for (int i = minX; i <= maxX; i++)
        {
            for (int j = minY; j <= maxY; j++)
            {
                // Once j passes the top edge the rest of the column is skipped; columns past the
                // right edge also stop at once.
                if (i >= m_nowTex.width || j >= m_nowTex.height)
                {
                    break;
                }
                if (i < 0 || j < 0)
                {
                    continue;
                }
                m_DrawTypeMethod(ref i, ref j, m_regionTex.GetPixel(i, j));
            }
        }
        m_nowTex.Apply();
        m_Image.material.SetTexture("_RendTex", m_nowTex);
    }

    private void Draw(ref int x, ref int y, Color color)
    {
        m_nowTex.SetPixel(x, y, color);
    }

    private void Eraser(ref int x, ref int y, Color color)
    {
        // The source colour is kept and only alpha is zeroed, so the pixel turns fully
        // transparent.
        color.a = 0;
        m_nowTex.SetPixel(x, y, color);
    }
}
