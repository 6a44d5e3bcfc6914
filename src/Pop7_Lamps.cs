/*
 * Runs a six-lamp lighting puzzle: opening a lamp shows whether it is lit, and lighting it with
 * the fire item appends its index to the player's sequence. A full match with the key opens the
 * lock. Any step that stops being a prefix of the key clears the sequence and, after the flame
 * shows, puts out every lamp. When the lock is already open, every lamp is shown lit.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Pop7_Lamps : LockBase
{
    public Image m_BrickDownImage;

    public Image m_BrickUpImage;

    public Image m_FireTrigger;

    public Image m_FireImage;

    public Image m_FireLightImage;
    
    public Mission7 m_Mission;

    Window_Bag m_Bag;

    /// <summary>
    /// Lamp opened last through Btn_Open; Btn_LightFire lights this one.
    /// </summary>
    int m_LampIndex;

    bool[] m_FireOn = new bool[6];

    string m_Key = "234510";
    /// <summary>
    /// Digits of lit lamp indices in lighting order.
    /// </summary>
    string m_MyKey = string.Empty;

    public override void Init(params string[] itemName)
    {
        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        base.Init(itemName);
    }
    protected override void LockOpen()
    {
        base.LockOpen();
        SoundManager.Instance.PlayEffect(SoundName.effect_millyan);
        m_BrickDownImage.Hide();
        m_BrickUpImage.Show(true);
        m_Bag.DeleteItem("M6FireSuriko");
    }
    protected override void OpenInit()
    {
        base.OpenInit();
        m_BrickDownImage.InVisiable();
        m_BrickUpImage.Visiable(true);

        for (int i = 0; i < m_FireOn.Length; i++)
        {
            m_FireOn[i] = true;
            m_Mission.m_FireImages[i].Visiable(false);
        }
    }
    public void Btn_Open(int index)
    {
        base.Btn_Open();
        // The fire trigger is clickable only on an unlit lamp, so a lit lamp cannot be appended
        // again.
        if(m_FireOn[index])
        {
            m_FireTrigger.raycastTarget = false;
            m_FireImage.Visiable();
            m_FireLightImage.Visiable();
        }
        else
        {
            m_FireTrigger.raycastTarget = true;
            m_FireImage.InVisiable();
            m_FireLightImage.InVisiable();
        }
        m_LampIndex = index;
    }
    public void Btn_LightFire()
    {
        if(!m_Bag.IsSelect("M6FireSuriko"))
        {
            // Without the fire item selected, only the floating text with id "2016" is shown.
            WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common).ShowFloatingText("2016");
            return;
        }
        m_MyKey += m_LampIndex;
        SoundManager.Instance.PlayEffect(SoundName.effect_fire);
        m_Mission.m_FireImages[m_LampIndex].Show();
        m_FireLightImage.Show();
        m_FireTrigger.raycastTarget = false;
        var tweener = m_FireImage.Show();
        m_FireOn[m_LampIndex] = true;

        if (m_Key.Equals(m_MyKey))
        {
            LockOpen();
            return;
        }

        // Example: lighting lamp 0 first gives "0", which is not a prefix of "234510", so the
        // sequence resets.
        if (!m_Key.StartsWith(m_MyKey))
        {
            m_MyKey = string.Empty;
            // The reset waits for the new flame's show tween to finish, so the wrong lamp is
            // visibly lit before everything goes out.
            tweener.OnComplete(() => {
                m_FireLightImage.Hide();
                m_FireImage.Hide();
                m_FireTrigger.raycastTarget = true;
                for (int i = 0; i < 6; i++)
                {
                    m_FireOn[i] = false;
                    m_Mission.m_FireImages[i].Hide();
                }
            });
        }
    }
}
