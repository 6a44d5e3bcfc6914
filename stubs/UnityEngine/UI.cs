/*
 * Stand-in for Unity's UI package (UnityEngine.UI), written for this project's scripts (not
 * Unity's code): graphics (Image, Text) that hold what the game sets, with Text's preferred size
 * estimated from its text; Button, whose click calls its listeners; the canvas scaler, which
 * scales the root canvas to the screen; the graphic raycaster, which finds the graphics under a
 * screen point; and the masks, fitters and layout fields the scripts name. Nothing is drawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        private static Material s_DefaultMaterial;
        [SerializeField] private Color m_Color = Color.white;
        public bool raycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        /// <summary>The default material every graphic shares.</summary>
        public virtual Material material
        {
            get { return s_DefaultMaterial ?? (s_DefaultMaterial = new Material { name = "Default UI Material" }); }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void SetNativeSize() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public override void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        public int fontSize = 14;
        public HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Wrap;
        public VerticalWrapMode verticalOverflow = VerticalWrapMode.Truncate;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        /// <summary>Estimated width of a line: half the font size for narrow characters, the full size for wide (CJK) ones.</summary>
        static float LineWidth(string line, int size)
        {
            float w = 0;
            foreach (var c in line) w += c >= 0x2E80 ? size : size * 0.5f;
            return w;
        }

        /// <summary>The widest line, unwrapped.</summary>
        public virtual float preferredWidth
        {
            get
            {
                float w = 0;
                foreach (var line in m_Text.Split('\n')) w = Mathf.Max(w, LineWidth(line, fontSize));
                return w;
            }
        }

        /// <summary>One font size per line, counting the lines that wrapping within the rect's width adds.</summary>
        public virtual float preferredHeight
        {
            get
            {
                float width = rectTransform.rect.width;
                int lines = 0;
                foreach (var line in m_Text.Split('\n'))
                {
                    var w = LineWidth(line, fontSize);
                    lines += horizontalOverflow == HorizontalWrapMode.Wrap && width > 0 && w > width ? (int)Math.Ceiling(w / width) : 1;
                }
                return lines * fontSize;
            }
        }
    }

    public struct SpriteState
    {
        public Sprite pressedSprite;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public SpriteState spriteState;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        /// <summary>A click on an active, interactable button calls its listeners.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable) m_OnClick.Invoke();
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic }

        public MovementType movementType = MovementType.Elastic;
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }

        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution = new Vector2(800, 600);
        /// <summary>0 matches the screen's width to the reference, 1 its height, between blends them.</summary>
        public float matchWidthOrHeight;

        protected virtual void Update() { Handle(); }

        internal override void OnEnableInternal() { Handle(); }

        /// <summary>Gives the canvas its scale factor for the current screen.</summary>
        void Handle()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || canvas.renderMode == RenderMode.WorldSpace) return;
            float scale = 1f;
            if (uiScaleMode == ScaleMode.ScaleWithScreenSize)
            {
                var logWidth = MathF.Log2(Screen.width / referenceResolution.x);
                var logHeight = MathF.Log2(Screen.height / referenceResolution.y);
                scale = MathF.Pow(2f, logWidth + (logHeight - logWidth) * matchWidthOrHeight);
            }
            canvas.scaleFactor = scale;
        }
    }

    /// <summary>Finds the raycast-target graphics of its canvas under a screen point, front-most first.</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var hits = new List<RaycastResult>();
            foreach (var graphic in GetComponentsInChildren<Graphic>())
            {
                if (!graphic.raycastTarget || !graphic.isActiveAndEnabled || !Hit(graphic.transform, eventData.position)) continue;
                hits.Add(new RaycastResult { gameObject = graphic.gameObject, module = this });
            }
            hits.Reverse();
            resultAppendList.AddRange(hits);
        }

        /// <summary>The point is inside the graphic's rect and inside every enabled mask above it.</summary>
        static bool Hit(Transform graphic, Vector2 point)
        {
            if (!RectTransformUtility.RectangleContainsScreenPoint((RectTransform)graphic, point, null)) return false;
            for (var t = graphic.parent; t != null; t = t.parent)
            {
                var mask = t.GetComponent<RectMask2D>();
                if (mask != null && mask.isActiveAndEnabled && !RectTransformUtility.RectangleContainsScreenPoint((RectTransform)t, point, null)) return false;
            }
            return true;
        }
    }

    public class RectMask2D : UIBehaviour { }

    public class Outline : UIBehaviour { }

    public class VerticalLayoutGroup : UIBehaviour
    {
        public float spacing;
    }

    /// <summary>Sizes its rect to the aspect ratio, on the axis or within the parent that the mode names.</summary>
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        [SerializeField] private float m_AspectRatio = 1f;
        public AspectMode aspectMode;

        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; Fit(); } }

        internal override void OnEnableInternal() { Fit(); }

        void Fit()
        {
            var rt = (RectTransform)transform;
            var size = rt.sizeDelta;
            var parent = rt.parent is RectTransform p ? new Vector2(p.rect.width, p.rect.height) : size;
            bool wider = parent.x / parent.y > m_AspectRatio;
            switch (aspectMode)
            {
                case AspectMode.WidthControlsHeight: size.y = size.x / m_AspectRatio; break;
                case AspectMode.HeightControlsWidth: size.x = size.y * m_AspectRatio; break;
                case AspectMode.FitInParent: size = wider ? new Vector2(parent.y * m_AspectRatio, parent.y) : new Vector2(parent.x, parent.x / m_AspectRatio); break;
                case AspectMode.EnvelopeParent: size = wider ? new Vector2(parent.x, parent.x / m_AspectRatio) : new Vector2(parent.y * m_AspectRatio, parent.y); break;
                default: return;
            }
            rt.sizeDelta = size;
        }
    }
}
