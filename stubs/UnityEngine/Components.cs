/*
 * Stand-in for Unity's engine components and assets, written for this project's scripts (not
 * Unity's code): Camera (Camera.main and its screen-to-world mapping), Canvas (a root canvas covers
 * the screen), RectTransformUtility, AudioSource / AudioListener / ParticleSystem as state (no
 * device), LineRenderer's points, and the assets: Sprite, Texture2D (an in-memory pixel buffer),
 * RenderTexture, Material (its named properties) and AudioClip. UI world space is screen pixels
 * with the origin at the screen's centre. Nothing is drawn.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, WorldSpace }

    public enum HorizontalWrapMode { Wrap, Overflow }

    public enum VerticalWrapMode { Truncate, Overflow }

    public enum TextureFormat { RGBA32 = 4 }

    public sealed class Camera : Behaviour
    {
        public RenderTexture targetTexture;

        /// <summary>The first active, enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Host.SceneObjects())
                {
                    if (!go.activeInHierarchy || !go.CompareTag("MainCamera")) continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        /// <summary>
        /// One world unit a pixel: the point's offset from the screen's centre, moved by the camera's
        /// position; z is the distance in front of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, position.z);
        }
    }

    /// <summary>A root screen-space canvas sits at the screen's centre, scaled by scaleFactor and sized to the screen over it.</summary>
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private float m_ScaleFactor = 1f;
        public RenderMode renderMode;
        public Camera worldCamera;

        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value; Fit(); } }

        internal override void OnEnableInternal() { Fit(); }

        void Fit()
        {
            if (renderMode == RenderMode.WorldSpace || transform.parent != null) return;
            var rt = (RectTransform)transform;
            rt.localPosition = Vector3.zero;
            rt.localScale = new Vector3(m_ScaleFactor, m_ScaleFactor, m_ScaleFactor);
            rt.sizeDelta = new Vector2(Screen.width / m_ScaleFactor, Screen.height / m_ScaleFactor);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>The point in the rect's local space; UI world space is screen pixels from the screen's centre.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x - Screen.width / 2f, screenPoint.y - Screen.height / 2f, 0f));
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var p);
            var r = rect.rect;
            return p.x >= r.x && p.y >= r.y && p.x <= r.x + r.width && p.y <= r.y + r.height;
        }
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioListener : Behaviour { }

    /// <summary>Playing state only; a disabled source plays nothing, as in the engine.</summary>
    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] private bool m_Playing;
        public AudioClip clip;
        public bool loop;
        public float pitch = 1f;
        public bool playOnAwake = true;
        /// <summary>Every clip PlayOneShot played, in order, for the host side to see.</summary>
        [NonSerialized] public readonly List<AudioClip> OneShots = new List<AudioClip>();

        public bool isPlaying { get { return m_Playing; } }

        public void Play() { m_Playing = clip != null && isActiveAndEnabled; }

        public void Pause() { m_Playing = false; }

        public void PlayOneShot(AudioClip clip)
        {
            if (isActiveAndEnabled) OneShots.Add(clip);
        }

        internal override void OnEnableInternal() { if (playOnAwake) Play(); }

        internal override void OnDisableInternal() { m_Playing = false; }
    }

    public sealed class ParticleSystem : Component
    {
        [NonSerialized] private bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }

        public void Play() { m_Playing = true; }
    }

    /// <summary>The line's points; a new line has two, at the origin and one unit forward.</summary>
    public sealed class LineRenderer : Component
    {
        [SerializeField] private Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, value); }
        }

        public Vector3 GetPosition(int index) { return m_Positions[index]; }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }

        /// <summary>Sets as many points as both the line and the array hold.</summary>
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        }
    }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width = 100;
        [SerializeField] internal int m_Height = 100;

        public int width { get { return m_Width; } }

        public int height { get { return m_Height; } }
    }

    /// <summary>
    /// Pixels kept in memory, row 0 at the bottom; a blank texture (100 x 100 unless sized) is opaque
    /// white. Coordinates outside it wrap round, as the default repeat wrap mode does.
    /// </summary>
    public sealed class Texture2D : Texture
    {
        private Color[] m_Pixels;

        public Texture2D() { }

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        int Index(int x, int y) { return ((y % m_Height + m_Height) % m_Height) * m_Width + (x % m_Width + m_Width) % m_Width; }

        public Color GetPixel(int x, int y) { return m_Pixels == null ? Color.white : m_Pixels[Index(x, y)]; }

        public void SetPixel(int x, int y, Color color)
        {
            if (m_Pixels == null)
            {
                m_Pixels = new Color[m_Width * m_Height];
                Array.Fill(m_Pixels, Color.white);
            }
            m_Pixels[Index(x, y)] = color;
        }

        /// <summary>Sends the pixels to the graphics card: there is none, and reads see the pixels at once.</summary>
        public void Apply() { }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public static class Graphics
    {
        /// <summary>Draws a texture into a render texture through a shader: rendering, which this stand-in does not do.</summary>
        public static void Blit(Texture source, RenderTexture dest) { }

        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    /// <summary>Named shader properties as the scripts set them.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        public void SetFloat(string name, float value) { m_Properties[name] = value; }

        public float GetFloat(string name) { return m_Properties.TryGetValue(name, out var v) ? (float)v : 0f; }

        public void SetTexture(string name, Texture value) { m_Properties[name] = value; }

        public Texture GetTexture(string name) { return m_Properties.TryGetValue(name, out var v) ? (Texture)v : null; }
    }

    /// <summary>A blank sprite covers the whole of a blank texture of its name, made when first asked for.</summary>
    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;

        public Texture2D texture { get { return m_Texture ?? (m_Texture = new Texture2D { name = name }); } }

        public Rect rect { get { return new Rect(0, 0, texture.width, texture.height); } }

        public Rect textureRect { get { return rect; } }
    }
}

namespace UnityEngine.Sprites
{
    /// <summary>Keeps the namespace that a script's using directive names; the scripts call nothing in it.</summary>
    internal static class Placeholder { }
}

namespace UnityEngine.Rendering
{
    /// <summary>Keeps the namespace that a script's using directive names; the scripts call nothing in it.</summary>
    internal static class Placeholder { }
}
