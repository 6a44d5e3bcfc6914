/*
 * Runs a two-sided box puzzle whose progress is saved through GameDataManager. Init rebuilds the
 * view from saved flags: which of the five strings are cut, and whether the right and left boxes
 * are open. Cutting every string with M7Sword selected removes the right box's cover and shows the
 * skip and reset controls. Pressing the right-side triggers in the order in m_Key opens the right
 * box. Moving m_CaoCaoHero to (1, 3) opens the left box and hides skip and reset again. Close
 * marks the pop deletable only when every operation reports value 1.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class M4Box : BagPopBase
{
    public Image[] m_StringTriggers;
    public Image[] m_StringImages;

    public Image[] m_StringBreakUps;
    public Image[] m_StringBreakDowns;

    public Image[] m_RightBoxClose;

    public Image m_RightBoxCloseMask;

    public Image m_LeftBoxBg;
    public Image[] m_HeroImages;

    public Image m_RightBoxBg;
    public Image[] m_RightBoxTriggers;
    /// <summary>
    /// Built in Init only while the right box is still closed; used to disable and re-enable
    /// triggers during an attempt.
    /// </summary>
    private Button[] m_Buttons;


    public OperationBase[] m_Operations;

    public HeroChess m_CaoCaoHero;

    public GameObject m_SkipGo;
    public GameObject m_ResetGo;

    private Window_Bag m_Bag;
    public Text m_ResetText;


    public override void Init(params string[] paramters)
    {
        base.Init(paramters);
        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);

        for (int i = 0; i < m_Operations.Length; ++i)
        {
            m_Operations[i].Init();
        }

        // Becomes false as soon as any string is still uncut.
        bool cutAll = true;
        for (int i = 0; i < m_CutString.Length; ++i)
        {
            m_CutString[i] = GameDataManager.Instance.GetOpreationData("CutM4String" + i);
            if (m_CutString[i])
            {
                // Restores a cut string: its trigger stops taking raycasts and the whole and
                // broken images swap, using InVisiable/Visiable where Btn_CutStrings uses
                // Hide/Show.
                m_StringTriggers[i].raycastTarget = false;
                m_StringImages[i].InVisiable(false);
                m_StringBreakUps[i].Visiable();
                m_StringBreakDowns[i].Visiable();
            }
            cutAll &= m_CutString[i];
        }
        if (cutAll)
        {
            for (int j = 0; j < m_StringBreakDowns.Length; ++j)
            {
                m_StringBreakUps[j].InVisiable();
                m_StringBreakDowns[j].InVisiable();
            }
            for (int j = 0; j < m_RightBoxClose.Length; ++j)
            {
                m_RightBoxClose[j].InVisiable();
            }
            m_RightBoxCloseMask.raycastTarget = false;

            m_SkipGo.SetActive(true);
            m_ResetGo.SetActive(true);
        }

        if (GameDataManager.Instance.GetOpreationData("OpenM4BoxRight"))
        {
            for (int i = 0; i < m_RightBoxTriggers.Length; ++i)
            {
                m_RightBoxTriggers[i].InVisiable(false);
            }
            m_RightBoxBg.InVisiable(false);
        }
        else
        {
            m_Buttons = new Button[m_RightBoxTriggers.Length];
            for (int i = 0; i < m_Buttons.Length; ++i)
            {
                m_Buttons[i] = m_RightBoxTriggers[i].GetComponent<Button>();
            }
        }
        // Checked after the cut-all block, so an opened left box hides skip and reset even when
        // every string is cut.
        if (GameDataManager.Instance.GetOpreationData("OpenM4BoxLeft"))
        {
            for (int i = 0; i < m_HeroImages.Length; ++i)
            {
                m_HeroImages[i].InVisiable(false);
            }
            m_LeftBoxBg.InVisiable(false);

            m_SkipGo.SetActive(false);
            m_ResetGo.SetActive(false);
        }
    }

    public override void Open()
    {
        base.Open();
        m_ResetText.SetText(TextID.BtnReset);
    }

    public override void Close()
    {
        m_IsDelete = true;
        for (int i = 0; i < m_Operations.Length; ++i)
        {
            // With no operations the pop is still marked deletable.
            m_IsDelete &= m_Operations[i].m_Value == 1;
        }
        base.Close();
    }


    private bool[] m_CutString = new bool[5];
    public void Btn_CutStrings(int index)
    {
        // Clicks do nothing unless the sword is the selected bag item.
        if (m_Bag.IsSelect("M7Sword"))
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_cutrope);

            // Saved before the all-cut check, so each cut survives a reload even while others
            // remain.
            GameDataManager.Instance.SaveMissionData("CutM4String" + index, 1);
            m_CutString[index] = true;
            m_StringTriggers[index].raycastTarget = false;
            m_StringImages[index].Hide(false);
            m_StringBreakUps[index].Show();
            m_StringBreakDowns[index].Show();

            // Returns at the first uncut string. The rest runs only on the cut that completes all
            // five.
            for (int i = 0; i < m_CutString.Length; ++i)
            {
                if (!m_CutString[i])
                {
                    return;
                }
            }

            m_Bag.UseItem(false);
            for (int j = 0; j < m_RightBoxClose.Length; ++j)
            {
                m_RightBoxClose[j].Hide();
            }
            for (int j = 0; j < m_StringBreakUps.Length; ++j)
            {
                m_StringBreakDowns[j].Hide();
                m_StringBreakUps[j].Hide();
            }
            m_RightBoxCloseMask.raycastTarget = false;

            m_SkipGo.SetActive(true);
            m_ResetGo.SetActive(true);
        }
    }

    private string m_Key = "012345";
    private string m_MyKey;
    public void Btn_RightBoxTrigger(int index)
    {
        // A pressed trigger is disabled so it can't be pressed again within the same attempt.
        m_Buttons[index].enabled = false;
        // m_MyKey starts null. Appending an int in C# gives a string such as "0", and each press
        // adds one digit.
        m_MyKey += index;
        // Compared only once six digits are in. For example, presses 0,1,2,3,4,5 match, while any
        // other order clears the attempt and re-enables every trigger.
        if (m_MyKey.Length >= m_Key.Length)
        {
            if (m_MyKey.Equals(m_Key))
            {
                for (int i = 0; i < m_RightBoxTriggers.Length; ++i)
                {
                    m_RightBoxTriggers[i].Hide(false);
                }
                m_RightBoxBg.Hide(false);
                // This key is what Init checks to show the right box already open.
                GameDataManager.Instance.SaveMissionData("OpenM4BoxRight", 1);
            }
            else
            {
                for (int i = 0; i < m_Buttons.Length; ++i)
                {
                    m_Buttons[i].enabled = true;
                }
                m_MyKey = string.Empty;
            }
        }
    }

    /// <summary>
    /// Occupancy grid for the sliding pieces, 4 columns (x) by 5 rows (y); the two preset true
    /// cells start occupied.
    /// </summary>
    internal bool[,] m_Checkerboard = new bool[4, 5]
    {
        { false,false,false,false,false},
        { false,false,false,false,true},
        { false,false,false,false,true},
        { false,false,false,false,false}
    };

    /// <summary>
    /// Puts every hero back through ResetInfo and restores the same starting grid, so the occupied
    /// cells stay in step with the pieces.
    /// </summary>
    public void Btn_Reset()
    {
        for (int i = 0; i < m_HeroImages.Length; ++i)
        {
            m_HeroImages[i].GetComponent<HeroChess>().ResetInfo();
        }
        m_Checkerboard = new bool[4, 5]
        {
            { false,false,false,false,false},
            { false,false,false,false,true},
            { false,false,false,false,true},
            { false,false,false,false,false}
        };
    }

    public void ChargeCaoCaoEscape()
    {
        // Only the exact cell (1, 3) opens the lock; any other position does nothing.
        if (m_CaoCaoHero.m_NowPosX == 1 && m_CaoCaoHero.m_NowPosY == 3)
        {
            MakeLockOpen();
        }
    }

    public override void MakeLockOpen()
    {
        for (int i = 0; i < m_HeroImages.Length; ++i)
        {
            m_HeroImages[i].Hide(false);
        }

        m_LeftBoxBg.Hide(false);

        GameDataManager.Instance.SaveMissionData("OpenM4BoxLeft", 1);
        // Records the left box under the key Init checks, and also through SavePurchaseInfo.
        GameDataManager.Instance.SavePurchaseInfo("OpenM4BoxLeft");

        m_SkipGo.SetActive(false);
        m_ResetGo.SetActive(false);
    }
}
