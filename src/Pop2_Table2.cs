/*
 * Runs a two-slot chess puzzle. A white or black piece taken from the bag goes into a slot, and
 * tapping a filled slot returns its piece to the bag. Each slot's code is saved under a per-slot
 * mission-data key and mirrored in m_MyKey. When the slot codes joined as text equal m_Key, the
 * slots lock, the open flag is saved and a paper appears, which Btn_GetPaper moves into the bag.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pop2_Table2 : PopBase {
    public Image[] m_ChessImages;

    public Image m_PaperImage;

    public Image m_FloatingTrigger;

    public Sprite[] m_ChessSprites;

    Window_Bag m_Bag;

    string[] m_ItemNames = new string[2] { ItemName.M3WhiteChess, ItemName.M3BlackChess };

    /// <summary>
    /// Each slot holds -1 when empty, 0 for white, 1 for black, matching indexes of m_ItemNames and
    /// m_ChessSprites.
    /// </summary>
    private int[] m_MyKey = new int[2];

    /// <summary>
    /// The solved layout is black in slot 0 and white in slot 1: codes {1, 0} join to "10".
    /// </summary>
    private string m_Key = "10";

    public override void Init(params string[] paramters)
    {
        base.Init(paramters);

        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);

        #region »¹”ÔÌÑ
        for (int i=0;i< m_MyKey.Length;i++)
        {
            // Missing saved data returns -1 and leaves the slot empty; a saved code picks the
            // sprite at the same index.
            m_MyKey[i] = GameDataManager.Instance.GetMissionData(MissionMapName.SetM2Table2Chess + i, -1);
            if (m_MyKey[i] !=-1)
            {
                m_ChessImages[i].sprite = m_ChessSprites[m_MyKey[i]];
                m_ChessImages[i].Visiable();
            }
        }
        // Once opened, every slot and the floating trigger stop taking raycasts, and the paper
        // shows again until it has been taken.
        if (GameDataManager.Instance.GetOpreationData(OpreationName.OpenM2Table2))
        {
            m_FloatingTrigger.raycastTarget = false;
            for (int i = 0; i < m_ChessImages.Length; i++)
            {
                m_ChessImages[i].raycastTarget = false;
            }
            if (!GameDataManager.Instance.GetOpreationData(OpreationName.GetM2Table2Paper))
            {
                m_PaperImage.Visiable(true);
            }
        }
        #endregion
    }

    #region »¹”ÔÌÑ
    public void Btn_SetChess(int index)
    {
        // The slot state is read from saved data, not from m_MyKey, to decide between placing and
        // removing.
        int id = GameDataManager.Instance.GetMissionData(MissionMapName.SetM2Table2Chess + index, -1);
        if (id ==-1)
        {
            if (m_Bag. IsSelect(m_ItemNames[0]))
            {
                m_ChessImages[index].sprite = m_ChessSprites[0];
                m_MyKey[index] = 0;
                GameDataManager.Instance.SaveMissionData(MissionMapName.SetM2Table2Chess + index, 0);
            }
            else if (m_Bag.IsSelect(m_ItemNames[1]))
            {
                m_ChessImages[index].sprite = m_ChessSprites[1];
                m_MyKey[index] = 1;
                GameDataManager.Instance.SaveMissionData(MissionMapName.SetM2Table2Chess + index, 1);
            }
            else
            {
                // If neither piece is selected, nothing is changed, played or consumed.
                return;
            }
            SoundManager.Instance.PlayEffect(SoundName.effect_movechess);
            m_ChessImages[index].Show();
            m_Bag.UseItem(true);
            // Joining the codes includes -1 for an empty slot, so a partly filled board such as
            // "1-1" can never match.
            string key = string.Empty;
            for (int i = 0; i < m_MyKey.Length; i++)
            {
                key += m_MyKey[i];
            }
            if (key.Equals(m_Key))
            {
                for (int i=0;i< m_ChessImages.Length;i++)
                {
                    m_ChessImages[i].raycastTarget = false;
                }
                GameDataManager.Instance.SaveOperationData(OpreationName.OpenM2Table2);
                m_FloatingTrigger.raycastTarget = false;
                m_PaperImage.Visiable(true);
            }
        }
        else
        {
            // Removing a piece gives back the item of the same colour, looked up by its code, and
            // clears the slot; if the item info is not found, nothing changes.
            if (GameDataManager.Instance.GetItemInfo(m_ItemNames[id],out ItemInfo info))
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_movechess);
                m_Bag.GetItem(info, true, true);
                GameDataManager.Instance.SaveMissionData(MissionMapName.SetM2Table2Chess + index, -1);
                m_MyKey[index] = -1;
                m_ChessImages[index].Hide();
            }

        }
    }

    /// <summary>
    /// Gives the paper only if its item info exists, then saves the flag so Init stops showing it.
    /// </summary>
    public void Btn_GetPaper()
    {
        if (GameDataManager.Instance.GetItemInfo(ItemName.M2Table2Paper, out ItemInfo info))
        {
            m_Bag.GetItem(info, true, true);
            GameDataManager.Instance.SaveOperationData(OpreationName.GetM2Table2Paper);
            m_PaperImage.Hide();
        }
    }
    #endregion
}
