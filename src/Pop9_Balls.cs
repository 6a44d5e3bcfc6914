/*
 * Runs a sliding puzzle with six balls on five outer slots and a centre slot. m_MyKey[slot] holds
 * the index of the ball at that slot, and ball 5 acts as the empty gap. Btn_SetBall places the
 * M3WaterBall item, and no slide is allowed until it has been placed. Btn_BallClick moves the
 * clicked slot's ball into a neighbouring gap and then compares the layout with m_Key.
 * MakeLockOpen saves OpenM9Balls and shows the open state, which Init restores directly.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Pop9_Balls : PopBase
{
    public Image m_SetBallTrigger;
    public Image[] m_Triggers;
    public Image[] m_BallImages;
    public Image m_OpenImage;
    public Image m_FireImage;
    public GameObject m_SkipGo;
    RectTransform[] m_BallTrans;
    Window_Bag m_Bag;
    bool m_SetWaterBall = false;
    /// <summary>
    /// Anchored position for each slot index. Slot 0 is top, 1 right, 2 lower right, 3 lower left,
    /// 4 left and 5 centre.
    /// </summary>
    Vector2[] m_BallPos = new Vector2[] { new Vector2(0f, 120f), new Vector2(125, 20), new Vector2(80, -125), new Vector2(-80, -125), new Vector2(-125, 20), new Vector2(0, -5) };
    string m_Key = "012345";
    /// <summary>
    /// The starting layout puts ball 2 in slot 0, ball 4 in slot 1, and so on, with the gap ball 5
    /// in the centre. The puzzle is solved when every slot i holds ball i.
    /// </summary>
    int[] m_MyKey = new int[] { 2, 4, 1, 3, 0, 5 };

    public override void Init(params string[] paramters)
    {
        base.Init(paramters);
        if (!GameDataManager.Instance.GetOpreationData("OpenM9Balls"))
        {
            m_BallTrans = new RectTransform[m_BallImages.Length];
            for (int i = 0; i < m_BallImages.Length; i++)
            {
                m_BallTrans[i] = m_BallImages[i].rectTransform;
            }

            for (int i = 0; i < m_BallImages.Length; i++)
            {
                // Each ball moves to the slot that currently holds it, found through the inverse
                // of m_MyKey.
                m_BallTrans[m_MyKey[i]].anchoredPosition = m_BallPos[i];
            }

            if (GameDataManager.Instance.GetOpreationData("SetM9WaterBall"))
            {
                // Ball 4's image stays hidden until the water ball has been placed.
                m_BallImages[4].Visiable();
                m_SetWaterBall = true;
                m_SetBallTrigger.raycastTarget = false;
                m_SkipGo.SetActive(true);
            }

            m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        }
        else
        {
            m_SkipGo.SetActive(false);
            m_SetBallTrigger.raycastTarget = false;
            for (int i = 0; i < m_Triggers.Length; i++)
            {
                m_Triggers[i].raycastTarget = false;
                m_BallImages[i].InVisiable();
            }
            m_OpenImage.Visiable();
            m_FireImage.Visiable(true);
        }
    }

    public override void Open()
    {
        base.Open();
        WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common).ShowFloatingText("2029");
    }

    public void Btn_SetBall()
    {
        if (m_Bag.IsSelect("M3WaterBall"))
        {
            GameDataManager.Instance.SaveOperationData("SetM9WaterBall");
            m_Bag.UseItem(true);
            m_BallImages[4].Show();
            m_SetWaterBall = true;
            m_SetBallTrigger.raycastTarget = false;
            m_SkipGo.SetActive(true);
        }
    }

    public void Btn_BallClick(int index)
    {
        if (!m_SetWaterBall) { return; }
        // Clicking the gap itself does nothing.
        if (m_MyKey[index] == 5) { return; }

        int cheakIndex = -1;

        // The neighbours are: 0 with 1, 4 and 5; 1 with 0 and 2; 2 with 1, 3 and 5; 3 with 2, 4
        // and 5; 4 with 0 and 3; 5 with 0, 2 and 3. A slot with no neighbouring gap returns early.
        if (index == 0)
        {
            if (m_MyKey[1] == 5) { cheakIndex = 1; }
            else if (m_MyKey[4] == 5) { cheakIndex = 4; }
            else if (m_MyKey[5] == 5) { cheakIndex = 5; }
            else { return; }
        }
        else if (index == 1)
        {
            if (m_MyKey[0] == 5) { cheakIndex = 0; }
            else if (m_MyKey[2] == 5) { cheakIndex = 2; }
            else { return; }
        }
        else if (index == 2)
        {
            if (m_MyKey[1] == 5) { cheakIndex = 1; }
            else if (m_MyKey[3] == 5) { cheakIndex = 3; }
            else if (m_MyKey[5] == 5) { cheakIndex = 5; }
            else { return; }
        }
        else if (index == 3)
        {
            if (m_MyKey[2] == 5) { cheakIndex = 2; }
            else if (m_MyKey[4] == 5) { cheakIndex = 4; }
            else if (m_MyKey[5] == 5) { cheakIndex = 5; }
            else { return; }
        }
        else if (index == 4)
        {
            if (m_MyKey[0] == 5) { cheakIndex = 0; }
            else if (m_MyKey[3] == 5) { cheakIndex = 3; }
            else { return; }
        }
        else if (index == 5)
        {
            if (m_MyKey[0] == 5) { cheakIndex = 0; }
            else if (m_MyKey[2] == 5) { cheakIndex = 2; }
            else if (m_MyKey[3] == 5) { cheakIndex = 3; }
            else { return; }
        }

        // Every slot is locked while the tween runs, so a second click cannot start mid-slide.
        for (int i = 0; i < m_Triggers.Length; i++)
        {
            m_Triggers[i].raycastTarget = false;
        }

        // The ball and the gap swap places. For example, from the start layout a click on slot 0
        // gives m_MyKey[5] = 2 and m_MyKey[0] = 5.
        m_MyKey[cheakIndex] = m_MyKey[index];
        m_MyKey[index] = 5;
        // The gap ball jumps straight to the clicked slot, and only the real ball slides.
        m_BallTrans[5].anchoredPosition = m_BallPos[index];
        m_BallTrans[m_MyKey[cheakIndex]].DOAnchorPos(m_BallPos[cheakIndex], 0.5f).OnComplete(() =>
        {
            // The slide that solves the puzzle leaves the slots locked, as MakeLockOpen set them.
            for (int i = 0; i < m_Triggers.Length; i++)
            {
                m_Triggers[i].raycastTarget = !GameDataManager.Instance.GetOpreationData("OpenM9Balls");
            }
        });

        string temp = string.Empty;
        for (int i = 0; i < m_MyKey.Length; i++)
        {
            temp += m_MyKey[i];
        }
        // A solved layout gives the digits 0 to 5 in order, which joins to "012345".
        if (temp.Equals(m_Key))
        {
            MakeLockOpen();
        }
    }

    public override void MakeLockOpen()
    {
        GameDataManager.Instance.SaveOperationData("OpenM9Balls");
        for (int i = 0; i < m_Triggers.Length; i++)
        {
            m_Triggers[i].raycastTarget = false;
            m_BallImages[i].Hide();
        }
        m_OpenImage.Show();
        m_FireImage.Show(true);
        m_SkipGo.SetActive(false);
    }
}
