/*
 * Runs a four-wheel lock. Each button advances its wheel from 0 to 8 and back to 0, and shows the
 * matching sprite. When the four digits, joined into a string, equal m_Key, the box opens, the bag
 * item "M2Table2Paper" is removed and the door sound plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class M7TableBox : LockBase
{

    public Image[] m_Triggers;

    public Sprite[] m_Sprites;

    public GameObject m_CloseGo;

    public GameObject m_OpenGo;


    private string m_Key = "8567";

    private int[] m_MyKey = new int[4];

    public void Btn_ItemClick(int index)
    {
        // The value is incremented before the modulo, so 8 becomes 9 and then 0. m_Sprites
        // therefore needs at least nine entries, indexed by digit.
        m_MyKey[index] = ++m_MyKey[index] % 9;
        m_Triggers[index].sprite = m_Sprites[m_MyKey[index]];
        string stringKey = string.Empty;
        for (int i = 0; i < m_MyKey.Length; i++)
        {
            stringKey += m_MyKey[i];
        }
        if (stringKey.Equals(m_Key))
        {
            LockOpen();
        }
    }

    protected override void OpenInit()
    {
        base.OpenInit();
        m_CloseGo.SetActive(false);
        m_OpenGo.SetActive(true);
    }

    protected override void LockOpen()
    {
        base.LockOpen();
        WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).DeleteItem("M2Table2Paper");
        m_CloseGo.SetActive(false);
        m_OpenGo.SetActive(true);
        SoundManager.Instance.PlayEffect(SoundName.effect_opendoor);
    }

}
