/*
 * Hosts the sliding-block board that its HeroChessExtra pieces share. When the piece in
 * m_CaoCaoHero reaches the goal spot, it switches off input on every trigger image.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mission15 : MissionBase
{
    public Image[] m_Triggers;

    public RectTransform m_BgTrans;

    public HeroChessExtra m_CaoCaoHero;

    /// <summary>
    /// Indexed as [column, row], with true marking an empty cell. Only [1,4] and [2,4], the two
    /// middle cells of the bottom row, start empty.
    /// </summary>
    internal bool[,] m_Checkerboard = new bool[4, 5]
    {
        {false,false,false,false,false},
        {false,false,false,false,true},
        {false,false,false,false,true},
        { false, false, false, false, false }
    };

    public override void Init(MissionManager Manager, MissionName Name)
    {
        m_manager = Manager;
        m_MissionName = Name;
    }

    public override void Open()
    {
        if (UIRoot.Instance.m_MatchHeight)
        {
            m_BgTrans.sizeDelta = UIRoot.Instance.m_FullScreenSize;
        }

        transform.SetAsLastSibling();
        gameObject.SetActive(true);
    }

    public void ChargeCaoCaoEscape()
    {
        // At (1,3) a 2x2 piece covers columns 1 and 2 of the two bottom rows. At that point no
        // trigger image receives raycasts any more.
        if(m_CaoCaoHero.m_PosX == 1 && m_CaoCaoHero.m_PosY == 3)
        {
            for(int i=0; i<m_Triggers.Length; i++)
            {
                m_Triggers[i].raycastTarget = false;
            }
        }
    }
    public void Btn_BackToStart()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);
        GameManager.Instance.BackToStart();
    }
}
