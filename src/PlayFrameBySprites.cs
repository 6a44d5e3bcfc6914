/*
 * Plays a frame animation on the Image beside it: the sprites in order, one every m_FrameTime
 * seconds, forward (restarting) or ping-pong, until stopped or, when not looping, to its end, where
 * it disables or destroys its object as m_EndType says.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class PlayFrameBySprites : MonoBehaviour
{
    public Sprite[] m_Sprites;

    public float m_FrameTime = 0.1f;

    public PlayFrameType m_PlayType;

    public PlayFrameEndType m_EndType;

    public bool m_Loop = true;

    public bool m_PlayOnEnable;

    private Image m_Image;

    private bool m_IsPlaying;

    private float m_Timer;

    private int m_Index;

    private int m_Step = 1;

    private void Awake()
    {
        m_Image = GetComponent<Image>();
    }

    private void OnEnable()
    {
        if (m_PlayOnEnable)
        {
            Play();
        }
    }

    public void Play()
    {
        // Takes the Image if Awake has not run yet, and shows the object again after a Disable end.
        if (m_Image == null)
        {
            m_Image = GetComponent<Image>();
        }
        gameObject.SetActive(true);
        m_Index = 0;
        m_Step = 1;
        m_Timer = 0f;
        m_IsPlaying = m_Sprites.Length > 0;
        if (m_IsPlaying)
        {
            m_Image.sprite = m_Sprites[0];
        }
    }

    public void Stop()
    {
        m_IsPlaying = false;
    }

    private void Update()
    {
        if (!m_IsPlaying)
        {
            return;
        }
        m_Timer += Time.deltaTime;
        while (m_IsPlaying && m_Timer >= m_FrameTime)
        {
            m_Timer -= m_FrameTime;
            NextFrame();
        }
    }

    private void NextFrame()
    {
        int next = m_Index + m_Step;
        if (next < 0 || next >= m_Sprites.Length)
        {
            // Ping-pong turns back at either end and, when not looping, ends back at the first
            // frame.
            if (m_PlayType == PlayFrameType.PingPong && m_Sprites.Length > 1 && (m_Step > 0 || m_Loop))
            {
                m_Step = -m_Step;
                next = m_Index + m_Step;
            }
            else if (m_Loop)
            {
                next = 0;
            }
            else
            {
                End();
                return;
            }
        }
        m_Index = next;
        m_Image.sprite = m_Sprites[m_Index];
    }

    private void End()
    {
        m_IsPlaying = false;
        if (m_EndType == PlayFrameEndType.Disable)
        {
            gameObject.SetActive(false);
        }
        else if (m_EndType == PlayFrameEndType.Destroy)
        {
            Destroy(gameObject);
        }
    }
}
