/*
 * Shows a full-screen gallery. Tapping an icon swaps the background image, and tapping the
 * background opens the matching entry in m_ADURL. Btn_IconClick records the index that Btn_BgClick
 * later uses.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_MoreGame : WindowBase
{

    public Image m_Bg;
    public Sprite[] m_Sprites;
    public RectTransform m_FullScreenSize;
    public RectTransform m_RightBg;
    private int m_NowIndex;

    /// <summary>
    /// Only Btn_BgClick reads this, at the index last passed to Btn_IconClick, which also picks the
    /// m_Sprites entry; before any icon click that index is 0.
    /// </summary>
    private string[] m_ADURL =
    {
        "https://play.google.com/store/apps/details?id=com.norvario.room7.app10",
        "https://play.google.com/store/apps/details?id=com.norvario.room8.ggplay",
        "https://play.google.com/store/apps/details?id=com.norvario.room11.ggplay",
        "https://play.google.com/store/apps/details?id=com.norvario.room9.ggplay",
        "https://play.google.com/store/apps/details?id=com.pelvetec.room13.app9",
        "https://play.google.com/store/apps/details?id=com.norvario.room14.ggplay",
        "https://play.google.com/store/apps/details?id=com.norvario.room10.ggplay",
        "https://play.google.com/store/apps/details?id=com.norvario.room17.ggplay",
        "https://play.google.com/store/apps/details?id=com.norvario.room1802.ggplay"
    };


    public override void Init(WindowManager manager, WindowName name)
    {
        base.Init(manager, name);

        // When UIRoot matches height, the root takes the full-screen size, and the background and
        // right panel take the full-screen scale.
        if (UIRoot.Instance.m_MatchHeight)
        {
            m_FullScreenSize.sizeDelta = UIRoot.Instance.m_FullScreenSize;
            m_Bg.rectTransform.localScale = UIRoot.Instance.m_FullScreenScale;
            m_RightBg.localScale = UIRoot.Instance.m_FullScreenScale;
        }
    }

    public void Btn_IconClick(int index)
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);

        m_Bg.sprite = m_Sprites[index];
        m_NowIndex = index;
    }

    public void Btn_BgClick()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);

        Application.OpenURL(m_ADURL[m_NowIndex]);
    }
}
