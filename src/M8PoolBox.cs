/*
 * Runs a colour lock: five butterflies are each painted with whichever pen is selected, and the
 * lock opens when the sequence of colour indices matches the stored key. Opening removes the paint
 * and the four coloured bowls from the bag.
 */
using UnityEngine;
using UnityEngine.UI;

public class M8PoolBox : LockBase
{
    public Image[] m_ButterFlyImages;
    public Color[] m_Colors;
    public GameObject m_CloseGo;

    Window_Bag m_Bag;

    string m_Key = "02314";
    /// <summary>
    /// Colour index per butterfly; -1 means not yet painted.
    /// </summary>
    int[] m_MyKey = new int[5]{ -1,-1,-1,-1,-1 };

    public override void Init(params string[] itemName)
    {
        base.Init(itemName);
        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
    }
    public void Btn_ButterFlyClick(int index)
    {
        int colorIndex;

        // Pens are checked in a fixed order, and that order gives the colour index 0 to 4 used for
        // both m_Colors and the key.
        if (m_Bag.IsSelect("M10RedPen"))
        {
            colorIndex = 0;
        }
        else
        if (m_Bag.IsSelect("M8YellowPen"))
        {
            colorIndex = 1;
        }
        else
        if (m_Bag.IsSelect("M8BluePen"))
        {
            colorIndex = 2;
        }
        else
        if (m_Bag.IsSelect("M8PurplePen"))
        {
            colorIndex = 3;
        }
        else
        if (m_Bag.IsSelect("M8WhitePen"))
        {
            colorIndex = 4;
        }
        else
            return;

        m_MyKey[index] = colorIndex;
        m_ButterFlyImages[index].color = m_Colors[colorIndex];

        // Each entry is appended as an int, so an unpainted butterfly adds "-1"; while any
        // butterfly is unpainted, for example "-1-1-1-1-1", the result cannot equal the five-digit
        // key.
        string sKey = string.Empty;

        for (int i = 0; i < m_MyKey.Length; i++)
        {
            sKey += m_MyKey[i];
        }

        if (sKey.Equals(m_Key))
        {
            LockOpen();
        }
    }
    protected override void OpenInit()
    {
        // When the lock is already open on entry, the closed-state object is hidden as well.
        m_CloseGo.SetActive(false);
    }
    protected override void LockOpen()
    {
        base.LockOpen();
        m_CloseGo.SetActive(false);
        m_Bag.DeleteItem("M3Paint");
        m_Bag.DeleteItem("M8BlueBowl");
        m_Bag.DeleteItem("M8PurpleBowl");
        m_Bag.DeleteItem("M8YellowBowl");
        m_Bag.DeleteItem("M8WhiteBowl");
        SoundManager.Instance.PlayEffect(SoundName.effect_opendoor);
    }
}
