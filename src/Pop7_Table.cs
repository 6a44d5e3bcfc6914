/*
 * Runs a swap puzzle over ten chess pieces: each piece carries a 0 or 1 value, and swapping two
 * pieces exchanges their slots, positions and values. The lock opens when the slot values, read in
 * order, equal the key string. Opening spins the tai chi disc and then drops the sword.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Pop7_Table : LockBase
{
    public Image[] m_ChessItems;

    public Image m_TaiChiImage;

    ChessItem[] m_Chesses;
    RectTransform m_TaiChiTrans;
    public RectTransform m_SwordTrans;

    internal ChessItem m_NowSelect;

    /// <summary>
    /// Value held in each slot, indexed by slot rather than by piece.
    /// </summary>
    int[] m_myKey = new int[10];
    string m_key = "1110010101";

    public override void Init(params string[] itemName)
    {
        m_TaiChiTrans = m_TaiChiImage.rectTransform;
        base.Init(itemName);
    }

    protected override void CloseInit()
    {
        base.CloseInit();
        Camera camera = Camera.main;
        m_Chesses = new ChessItem[m_ChessItems.Length];
        // Slots 0 to 3 start with value 0 and the rest with 1, giving "0000111111" at first.
        for (int i = 0; i < 4; i++)
        {
            m_ChessItems[i].raycastTarget = true;
            m_Chesses[i] = m_ChessItems[i].GetComponent<ChessItem>();
            m_myKey[i] = 0;
            m_Chesses[i].Init(this, camera, m_myKey[i], i);
        }
        for (int i = 4; i < m_Chesses.Length; i++)
        {
            m_ChessItems[i].raycastTarget = true;
            m_Chesses[i] = m_ChessItems[i].GetComponent<ChessItem>();
            m_myKey[i] = 1;
            m_Chesses[i].Init(this, camera, m_myKey[i], i);
        }
    }

    protected override void OpenInit()
    {
        base.OpenInit();
        // Already open but the sword not yet taken: the disc is shown turned 90° and the sword is
        // set at y -80, the end state of the opening animation.
        if(!GameDataManager.Instance.GetOpreationData("GetM7Sword"))
        {
            m_TaiChiImage.Visiable();
            m_TaiChiTrans.Rotate(0f, 0f, 90f);
            m_SwordTrans.anchoredPosition = new Vector2(0f, -80f);
        }
    }
    protected override void LockOpen()
    {
        base.LockOpen();
        for (int i = 0; i < m_ChessItems.Length; i++)
        {
            m_ChessItems[i].raycastTarget = false;
        }
        m_TaiChiImage.Show();
        // 450° is one and a quarter turns, added to the current local rotation over 2 s, and the
        // sword drops only after it ends.
        m_TaiChiTrans.DORotate(new Vector3(0f, 0f, 450f), 2f, RotateMode.LocalAxisAdd).OnComplete(() => {
            m_SwordTrans.DOAnchorPosY(-80f, 0.1f);
            SoundManager.Instance.PlayEffect(SoundName.effect_sworddown);
        });
    }
    public void Exchange(ChessItem Select,ChessItem Exchange)
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_movechess);
        // Values are swapped by slot before the indices swap, since both writes use the old
        // indices.
        m_myKey[Select.m_Index] = Exchange.m_Value;
        m_myKey[Exchange.m_Index] = Select.m_Value;

        int index = Select.m_Index;
        Select.m_Index = Exchange.m_Index;
        Exchange.m_Index = index;

        // The old position is saved first, as Select's region is overwritten by the swap.
        Vector2 tempPos = Select.m_RegionPos;
        Select.m_Trans.position = Exchange.m_RegionPos;
        Exchange.m_Trans.position = tempPos;

        Select.m_RegionPos = Exchange.m_RegionPos;
        Exchange.m_RegionPos = tempPos;

        // Example: swapping slot 3 (value 0) with slot 4 (value 1) from the start gives
        // "0001011111".
        string sData = string.Empty;

        for (int i = 0; i < m_myKey.Length; i++)
        {
            sData += m_myKey[i].ToString();
        }
        if (sData == m_key)
        {
            LockOpen();
        }
    }
}
