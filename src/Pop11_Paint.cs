/*
 * Implements an order-sensitive puzzle in which the selected needle pricks painting points. Clicks
 * build an index string that must equal "0567" exactly. A full-length wrong entry resets every
 * point, and the right one saves "OpenM11Paint", consumes the book and needle and reveals the fish
 * food. Init restores that solved state when the flag is already saved.
 */
using UnityEngine.UI;

public class Pop11_Paint : PopBase
{
    public Image[] m_Triggers;
    public Image[] m_PointImages;
    public Image m_PaintBreakImage;
    public Image m_FishFoodImage;
    /// <summary>
    /// Triggers 0, 5, 6, 7 must be pricked in that order; "0657" fails.
    /// </summary>
    private string m_Key = "0567";
    private string m_MyKey;
    private Window_Bag m_Bag;

    public override void Init(params string[] paramters)
    {
        base.Init(paramters);
        if (GameDataManager.Instance.GetOpreationData("OpenM11Paint"))
        {
            for (int i = 0; i < m_Triggers.Length; i++)
            {
                m_Triggers[i].raycastTarget = false;
            }
            // The solved state shows the same four points that the key lists.
            m_PointImages[0].Visiable();
            m_PointImages[5].Visiable();
            m_PointImages[6].Visiable();
            m_PointImages[7].Visiable();
            m_PaintBreakImage.Visiable();
            m_FishFoodImage.Visiable(true);
        }
        else
        {
            // The bag is fetched only while unsolved; in the solved branch every trigger is
            // disabled.
            m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        }
    }

    public void Btn_TriggerClick(int index)
    {
        // Clicks do nothing unless the needle is selected in the bag.
        if (!m_Bag.IsSelect("M11Needle"))
        {
            return;
        }
        m_MyKey += index.ToString();
        m_PointImages[index].Show();
        // A pricked trigger stops taking clicks, so no index is added twice.
        m_Triggers[index].raycastTarget = false;
        // The string is checked only once it has as many characters as the key.
        if (m_MyKey.Length >= m_Key.Length)
        {
            if (m_MyKey.Equals(m_Key))
            {
                GameDataManager.Instance.SaveOperationData("OpenM11Paint");
                for (int i = 0; i < m_Triggers.Length; i++)
                {
                    m_Triggers[i].raycastTarget = false;
                }
                m_Bag.DeleteItem("M11Book");
                m_Bag.DeleteItem("M11Needle");
                m_PaintBreakImage.Show();
                m_FishFoodImage.Show(true);
            }
            else
            {
                // A wrong entry re-enables every trigger and hides every point so the player can
                // start over.
                for (int i = 0; i < m_Triggers.Length; i++)
                {
                    m_Triggers[i].raycastTarget = true;
                    m_PointImages[i].Hide();
                }
                m_MyKey = string.Empty;
            }
        }
    }
}
