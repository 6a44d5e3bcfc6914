/*
 * Runs a lock opened with the M6FireSuriko item. Btn_Fire consumes that item and calls LockOpen.
 * LockOpen plays the particles, hides the firecrackers image and shows the paint parts. OpenInit
 * sets the same final images without particles, for a lock that is already open.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Pop9_Firecrackers : LockBase
{
    public Image m_FirecrackersImage;
    public Image[] m_PaintParts;
    public ParticleSystem m_Paticle;
    Window_Bag m_Bag;

    public override void Init(params string[] itemName)
    {
        base.Init(itemName);
        // The bag is cached here, and Btn_Fire relies on it.
        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
    }

    protected override void OpenInit()
    {
        base.OpenInit();
        m_FirecrackersImage.InVisiable();
        for (int i = 0; i < m_PaintParts.Length; i++)
        {
            m_PaintParts[i].Visiable(true);
        }
    }

    public void Btn_Fire()
    {
        // Any other selection does nothing, and no message is shown.
        if (m_Bag.IsSelect("M6FireSuriko"))
        {
            m_Bag.UseItem(true);
            LockOpen();
            SoundManager.Instance.PlayEffect(SoundName.effect_firework);
        }
    }

    protected override void LockOpen()
    {
        base.LockOpen();
        m_Paticle.Play();
        m_FirecrackersImage.InVisiable();
        for (int i = 0; i < m_PaintParts.Length; i++)
        {
            m_PaintParts[i].Visiable(true);
        }
    }
}
