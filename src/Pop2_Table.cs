/*
 * Shows the table popup where the inkstone and the paper are placed. Init redraws items already
 * placed from saved flags, and Open checks whether all three collectable items are owned and, if
 * so, starts chat "8". Btn_Set places whichever matching item is selected in the bag, or shows a
 * floating hint.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pop2_Table : PopBase {
    public Image m_YanTaiImage;
    public Image m_XuanZhiImage;
    public Image m_LeftWeightImage;
    public Image m_RightWeightImage;
    /// <summary>
    /// Set only in Open, so Btn_Set relies on Open having run to pick the right hint.
    /// </summary>
    private bool m_CollectComplete;

    public override void Init(params string[] paramters)
    {
        #region »¹”ÔÌÑ
        if (GameDataManager.Instance.GetOpreationData(OpreationName.SetM2YanTai))
        {
            m_YanTaiImage.Visiable(true);
        }
        if (GameDataManager.Instance.GetOpreationData(OpreationName.SetM1XuanPaper))
        {
            m_XuanZhiImage.Visiable(true);
            m_LeftWeightImage.Visiable();
            m_RightWeightImage.Visiable();
        }
        #endregion
    }

    #region »¹”ÔÌÑ
    public override void Open()
    {
        base.Open();
        // Starts true and is ANDed with each collected-item flag, so a single missing item makes
        // it false.
        m_CollectComplete = true;
        m_CollectComplete &= GameDataManager.Instance.GetOpreationData(OpreationName.GetM2YanTai);
        m_CollectComplete &= GameDataManager.Instance.GetOpreationData(OpreationName.GetM1XuanPaper);
        m_CollectComplete &= GameDataManager.Instance.GetOpreationData(OpreationName.GetM3InkStick);
        if (m_CollectComplete)
        {
            WindowManager.Instance.GetWindow<Window_Chat>(WindowName.Window_Chat).StartChat("8", true);
        }
    }

    /// <summary>
    /// Checks run in order: the two placeable items, then the other inkstone item, which gets hint
    /// "2036". Any other selection gets hint "2040" only while collection is incomplete, and
    /// otherwise nothing happens.
    /// </summary>
    public void Btn_Set()
    {
        Window_Bag bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        if (bag.IsSelect(ItemName.M2YanTai))
        {
            // The flag is saved before the item is consumed, so Init can restore the image on
            // later openings.
            GameDataManager.Instance.SaveOperationData(OpreationName.SetM2YanTai);
            bag.UseItem(true);
            m_YanTaiImage.Show(true);
        }
        else if (bag.IsSelect(ItemName.M1XuanPaper))
        {
            GameDataManager.Instance.SaveOperationData(OpreationName.SetM1XuanPaper);
            bag.UseItem(true);
            m_XuanZhiImage.Show(true);
            m_LeftWeightImage.Show();
            m_RightWeightImage.Show();
        }
        else if (bag.IsSelect(ItemName.M1YanTai))
        {
            WindowManager.Instance.OpenWindow<Window_Common>(WindowName.Window_Common).ShowFloatingText("2036");
        }
        else if (!m_CollectComplete)
        {
            WindowManager.Instance.OpenWindow<Window_Common>(WindowName.Window_Common).ShowFloatingText("2040");
        }
    }
    #endregion
}
