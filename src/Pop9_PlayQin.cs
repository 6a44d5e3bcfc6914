/*
 * Runs a string-instrument lock. Each string press appends its index to a typed key and plays a
 * bounce and a sound. Once the key reaches the target length, it either opens the lock or resets.
 * The bounce tweeners are built in CloseInit and reused by later presses, so that override must
 * run before any press.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Pop9_PlayQin : LockBase {
    public Image[] m_StringTriggers;
    public RectTransform[] m_StringTrans;
    public Image m_QinImage;
    public GameObject m_TableQinCloseGo;
    public PopBase m_TableQinGo;
    Tweener[] m_PlayStringTweeners;

    string m_MyKey;
    /// <summary>
    /// The key is compared as text: a press on string 4 appends "4", so 14 presses fill it.
    /// </summary>
    string m_Key = "00445543322110";
    protected override void OpenInit()
    {
        m_QinImage.InVisiable();
        m_TableQinCloseGo.SetActive(false);
    }

    protected override void CloseInit()
    {
        m_PlayStringTweeners = new Tweener[m_StringTriggers.Length];
        for (int i = 0; i < m_StringTriggers.Length; i++)
        {
            // The tweeners are kept alive and paused so that Restart can replay the same two-loop
            // yoyo on every press.
            m_PlayStringTweeners[i] = m_StringTrans[i].DOScaleY(1, 0.15f).SetEase(Ease.OutBounce).SetLoops(2, LoopType.Yoyo).SetAutoKill(false).Pause();
        }
    }

    protected override void LockOpen()
    {
        base.LockOpen();

        for (int i = 0; i < m_PlayStringTweeners.Length; i++)
        {
            m_PlayStringTweeners[i].Kill();
            m_StringTriggers[i].raycastTarget = false;
        }

        WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).DeleteItem("M11Music");
        OpenInit();
        MissionManager.Instance.OpenPop(m_TableQinGo);
    }

    public void Btn_PlayString(int index)
    {
        // m_MyKey starts null, and in C# null plus an integer yields the digit alone, so the first
        // press on string 0 gives "0".
        m_MyKey += index;
        m_PlayStringTweeners[index].Restart();

        // Enum.Parse throws if SoundName has no member for this index.
        SoundManager.Instance.PlayEffect((SoundName)System.Enum.Parse(typeof(SoundName), "effect_qin" + index));


        if(m_MyKey.Length >= m_Key.Length)
        {
            if(m_MyKey.Equals(m_Key))
            {
                LockOpen();
            }
            else
            {
                // A wrong key bounces all the strings at once and clears the typed key to start
                // over.
                for(int i = 0;i<m_PlayStringTweeners.Length;i++)
                {
                    m_PlayStringTweeners[i].Restart();
                }
                m_MyKey = string.Empty;
            }
        }
    }
}
