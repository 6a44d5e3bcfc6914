/*
 * Highlights the map slot of the current mission and switches between the two missions that share
 * a slot. Init caches each name background's RectTransform so that RefreshLanguageText can resize
 * it. Open relabels the names only when the language has changed, then marks the current slot.
 * Btn_Exchange spins the tai chi transform and moves to the paired mission when the spin
 * completes.
 */
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.UI;

public class Window_Map : WindowBase
{
    public Image[] m_NamesBg;
    public Text[] m_Names;
    public Sprite[] m_NameSprites;
    private RectTransform[] m_NamesBgTrans;

    public RectTransform m_TaiChiTrans;

    /// <summary>
    /// Starts at -1 so the first Open refreshes the labels, unless the stored language is also -1.
    /// </summary>
    private int m_NowLanguage=-1;

    public override void Init(WindowManager manager, WindowName name)
    {
        base.Init(manager, name);
        m_NamesBgTrans = new RectTransform[m_NamesBg.Length];
        for (int i = 0; i < m_NamesBg.Length; i++)
        {
            m_NamesBgTrans[i] = m_NamesBg[i].rectTransform;
        }
    }

    public override void Open()
    {
        base.Open();
        if(m_NowLanguage!= GameDataManager.Instance.Language )
        {
            RefreshLanguageText();
        }
        // Two consecutive mission values share a slot: 4 and 5 both give slot 2.
        int slot = (int)MissionManager.Instance.m_MissionNow.m_MissionName / 2;
        for (int i = 0; i < m_NamesBgTrans.Length; i++)
        {
            m_NamesBg[i].sprite = m_NameSprites[0];
            m_Names[i].color = Color.black;
        }
        m_NamesBg[slot].sprite = m_NameSprites[1];
        m_Names[slot].color = Color.white;
    }

    public void RefreshLanguageText()
    {
        m_NowLanguage = GameDataManager.Instance.Language;
        // Languages 1, 6 and 7 get wrapped text in a box 40 wide and preferredHeight + 50 tall.
        // The others get one line in a box preferredWidth + 50 wide and 40 tall, so a width of 120
        // gives 170 by 40.
        if (m_NowLanguage == 1 || m_NowLanguage == 6 || m_NowLanguage == 7)
        {
            for (int i = 0; i < m_Names.Length; i++)
            {
                m_Names[i].horizontalOverflow = HorizontalWrapMode.Wrap;
                m_Names[i].verticalOverflow = VerticalWrapMode.Overflow;
                m_Names[i].text = LanguageManager.Instance.GetText((200 + i).ToString());
                m_NamesBgTrans[i].sizeDelta = new Vector2(40, m_Names[i].preferredHeight + 50);
            }
        }
        else
        {
            for (int i = 0; i < m_Names.Length; i++)
            {
                m_Names[i].horizontalOverflow = HorizontalWrapMode.Overflow;
                m_Names[i].verticalOverflow = VerticalWrapMode.Truncate;
                m_Names[i].text = LanguageManager.Instance.GetText((200 + i).ToString());
                m_NamesBgTrans[i].sizeDelta = new Vector2(m_Names[i].preferredWidth + 50, 40);
            }
        }
    }

    public void Btn_Exchange()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);

        if (MissionManager.Instance.m_MissionNow.m_MissionName == MissionName.Mission11)
        {
            WindowManager.Instance.OpenWindow<Window_Chat>(WindowName.Window_Chat).StartChat("60",false);
            return;
        }

        UIRoot.Instance.m_LoadImage.raycastTarget = true;

        m_TaiChiTrans.DORotate(new Vector3(0, 0, -360), 0.5f, RotateMode.LocalAxisAdd).OnComplete(() =>
        {
            // Odd mission values step down and even ones step up, so the two missions in a slot
            // swap places: 5 goes to 4, and 4 goes to 5.
            if ((int)MissionManager.Instance.m_MissionNow.m_MissionName % 2 == 1)
            {
                GameManager.Instance.GoTo(MissionManager.Instance.m_MissionNow.m_MissionName - 1, true, gameObject);
            }
            else
            {
                GameManager.Instance.GoTo(MissionManager.Instance.m_MissionNow.m_MissionName + 1, true, gameObject);
            }
        });
    }

}
