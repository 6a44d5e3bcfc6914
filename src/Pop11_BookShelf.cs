/*
 * Implements a bookshelf sorting lock. Slot i shows m_BookSprites[m_MyKey[i]], and swapping two
 * slots swaps their entries in m_MyKey. The lock opens when every slot holds its own index. Once
 * solved, LockOpen shows the sorted shelf and a music item that Btn_GetMusic trades for the
 * painting in the bag.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pop11_BookShelf : LockBase
{
    public Image[] m_BookImages;
    public Image m_MusicImage;
    public Image m_MusicTrigger;
    public Image m_MusicOpen;
    public Sprite[] m_BookSprites;
    public GameObject m_SkipGo;
    /// <summary>
    /// A scrambled order of the 28 sprite indices. It is the live state of the shelf, so swaps
    /// persist on this instance between openings.
    /// </summary>
    private int[] m_MyKey = new int[28] { 6,24,10,14,26,17,0,19,8,27,2,11,25,18,3,20,22,5,15,7,13,21,16,23,1,12,9,4 };
    /// <summary>
    /// The sorted order 0 to 27, each followed by a comma, compared against the joined m_MyKey.
    /// </summary>
    private string m_Key = "0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,27,";
    /// <summary>
    /// The selected slot, or -1 when none is selected.
    /// </summary>
    private int m_NowSelect = -1;

    protected override void OpenInit()
    {
        for (int i = 0; i < m_BookImages.Length; i++)
        {
            m_BookImages[i].raycastTarget = false;
        }
        if (!GameDataManager.Instance.GetOpreationData("GetM11Music"))
        {
            m_MusicTrigger.raycastTarget = true;
            m_MusicImage.Visiable();
        }
        // m_MusicOpen is made visible whether or not the music has been taken.
        m_MusicOpen.Visiable();
        m_SkipGo.SetActive(false);
    }

    protected override void CloseInit()
    {
        // Redraws every slot from the current m_MyKey, so the shelf shows the order the player
        // left.
        for (int i = 0; i < m_MyKey.Length; i++)
        {
            m_BookImages[i].sprite = m_BookSprites[m_MyKey[i]];
        }
    }

    protected override void LockOpen()
    {
        base.LockOpen();
        for (int i = 0; i < m_BookImages.Length; i++)
        {
            m_BookImages[i].sprite = m_BookSprites[i];
            m_BookImages[i].raycastTarget = false;
        }
        m_MusicTrigger.raycastTarget = true;
        m_MusicImage.Show();
        m_MusicOpen.Show();
        m_SkipGo.SetActive(false);
    }

    public void Btn_GetMusic()
    {
        if (GameDataManager.Instance.GetItemInfo("M11Music", out ItemInfo info))
        {
            Window_Bag bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
            // The painting is removed from the bag before the music item is added.
            bag.DeleteItem("M11Paint");
            GameDataManager.Instance.SaveOperationData("GetM11Music");
            bag.GetItem(info, true, true);
            m_MusicImage.Hide();
            m_MusicTrigger.raycastTarget = false;
        }
    }

    public void Btn_BookSelect(int index)
    {
        if (m_NowSelect == -1)
        {
            m_NowSelect = index;
            // The selected book is greyed until a second click deselects it or swaps with it.
            m_BookImages[index].color = Color.grey;
        }
        else if(m_NowSelect == index)
        {
            m_NowSelect = -1;
            m_BookImages[index].color = Color.white;
        }
        else
        {
            //change
            int temp = m_MyKey[m_NowSelect];
            // Example: swapping slot 0 (holding 6) with slot 6 (holding 0) makes both slots show
            // their own sprite. Only the first book was greyed, so only it needs resetting to
            // white.
            m_MyKey[m_NowSelect] = m_MyKey[index];
            m_MyKey[index] = temp;
            m_BookImages[m_NowSelect].sprite = m_BookSprites[m_MyKey[m_NowSelect]];
            m_BookImages[index].sprite = m_BookSprites[m_MyKey[index]];
            m_BookImages[m_NowSelect].color = Color.white;
            m_NowSelect = -1;
            // Builds a string like "6,24,10,..." so the order can be checked in one comparison.
            string newKey = string.Empty;
            for (int j = 0; j < m_MyKey.Length; j++)
            {
                newKey += m_MyKey[j] + ",";
            }
            // The lock opens only when every value sits at its own index.
            if (newKey.Equals(m_Key))
            {
                LockOpen();
            }
        }
    }
}
