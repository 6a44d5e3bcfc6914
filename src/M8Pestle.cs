/*
 * Runs a mortar-and-pestle puzzle: a selected flower item is ground into coloured powder, and a
 * selected water bowl then collects it as a matching coloured bowl. One index ties each flower
 * name, flower sprite, powder colour and result bowl together, and it is saved as "SetM8Item" so a
 * ground flower survives reopening. Two raycast triggers alternate, so only the correct next step
 * can be tapped. The pane counts as finished only when all four bowls have been collected.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class M8Pestle : BagPopBase
{
    public Image m_FlowerImage;
    public Image m_PowderImage;
    public Image m_SetTrigger;
    public Image m_GetTrigger;
    public Sprite[] m_FlowerSprites;
    public RectTransform m_PestleTrans;

    /// <summary>
    /// Bag window, cached in Init; it reads the selected item and consumes or grants items.
    /// </summary>
    private Window_Bag m_Bag;

    /// <summary>
    /// Paused, non-auto-killed sequence built once in Init and replayed by Restart on each grind.
    /// </summary>
    private Sequence m_PestleTweener;

    /// <summary>
    /// Index of the flower currently in the bowl, or -1 when the bowl is empty.
    /// </summary>
    private int m_ItemIndex = 0;

    string[] m_SetItemNames = new string[] {
        "M4FlowerBlue",
        "M1FlowerPurple",
        "M5FlowerYellow",
        "M2FlowerWhite"
    };

    string[] m_GetItemNames = new string[] {
        "M8BlueBowl",
        "M8PurpleBowl",
        "M8YellowBowl",
        "M8WhiteBowl"
    };

    /// <summary>
    /// All alpha 0, so the powder starts transparent and DOFade brings it in with the right hue.
    /// </summary>
    Color[] m_Colors = {
        new Color(0f,0f,1f,0f),
        new Color(1f,0f,1f,0f),
        new Color(1f,0.92f,0.016f,0f),
        new Color(1f,1f,1f,0f)
    };

    /// <summary>
    /// Per-bowl collected flags, loaded from the "GetM8Item0".."GetM8Item3" operation records.
    /// </summary>
    bool[] m_GetItems = new bool[4];

    

    public override void Init(params string[] paramter)
    {
        base.Init(paramter);
        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);

        for (int i = 0; i < m_GetItemNames.Length; i++)
        {
            m_GetItems[i] = GameDataManager.Instance.GetOpreationData("GetM8Item" + i);
        }

        // A saved index of 0 or more means a flower was ground but its powder not yet collected,
        // so the get step is restored.
        m_ItemIndex = GameDataManager.Instance.GetMissionData("SetM8Item",-1);
        if (m_ItemIndex >= 0)
        {
            m_SetTrigger.raycastTarget = false;
            m_GetTrigger.raycastTarget = true;
            m_PowderImage.color = m_Colors[m_ItemIndex];

            m_PowderImage.Visiable();
        }

        // Each loop slides the pestle to x 0 and then to x 70 over 0.5 s each, with a 0.25 s yoyo
        // lift to y 50 and then to y 80, about 1 s in all; it plays twice and stays paused until
        // Restart.
        m_PestleTweener = DOTween.Sequence().Append(m_PestleTrans.DOAnchorPosX(0, 0.5f)).
        Insert(0, m_PestleTrans.DOAnchorPosY(50, 0.25f).SetLoops(2, LoopType.Yoyo)).Append(m_PestleTrans.DOAnchorPosX(70, 0.5f)).
        Insert(0.5f, m_PestleTrans.DOAnchorPosY(80, 0.25f).SetLoops(2, LoopType.Yoyo)).SetAutoKill(false).SetLoops(2, LoopType.Restart).Pause();
    }

    public override void Close()
    {
        // Starts true and is ANDed with every saved bowl flag, so it stays true only if all four
        // bowls were taken.
        m_IsDelete = true;
        for (int i = 0; i < m_GetItemNames.Length; i++)
        {
            m_IsDelete &= GameDataManager.Instance.GetOpreationData("GetM8Item" + i);
        }
        base.Close();
    }

    public void Btn_SetFlower()
    {
        // The first selected flower in list order wins; if none of the four is selected, nothing
        // happens.
        for (int i = 0; i < m_SetItemNames.Length;i++)
        {
            if (m_Bag.IsSelect(m_SetItemNames[i]))
            {
                m_Bag.UseItem(true);
                m_ItemIndex = i;
                GameDataManager.Instance.SaveMissionData("SetM8Item", i);
                SoundManager.Instance.PlayEffect(SoundName.effect_mill);
                m_SetTrigger.raycastTarget = false;
                m_FlowerImage.sprite = m_FlowerSprites[i];
                m_FlowerImage.SetNativeSize();
                m_FlowerImage.DOFade(1, 0.25f).SetLoops(2, LoopType.Yoyo);
                m_PowderImage.color = m_Colors[i];
                // The get trigger opens only after the powder finishes fading in, 0.5 s delay plus
                // 0.5 s.
                m_PowderImage.DOFade(1, 0.5f).SetDelay(0.5f).OnComplete(()=> {
                    m_GetTrigger.raycastTarget = true;
                });
                m_PestleTweener.Restart(true);
                return;
            }
        }
    }
    /// <summary>
    /// Reached only through the get trigger, which is enabled only while m_ItemIndex is 0 or more.
    /// </summary>
    public void Btn_GetPowder()
    {
        if (m_Bag.IsSelect("M5BowlWater"))
        {
            ItemInfo itemInfo;
            // Example: a blue flower sets index 0, so the water bowl becomes "M8BlueBowl" and
            // "GetM8Item0" is saved.
            if (GameDataManager.Instance.GetItemInfo(m_GetItemNames[m_ItemIndex], out itemInfo))
            {
                m_Bag.UseItem(true);
                m_Bag.GetItem(itemInfo, true,true);
                m_PowderImage.Hide();
                // Clearing the saved index keeps a reopened pane from restoring powder that was
                // already taken.
                GameDataManager.Instance.SaveMissionData("SetM8Item", -1);

                GameDataManager.Instance.SaveOperationData("GetM8Item" + m_ItemIndex);
                m_GetItems[m_ItemIndex] = true;
                m_ItemIndex = -1;

                m_SetTrigger.raycastTarget = true;
                m_GetTrigger.raycastTarget = false;
            }
        }
        else
            WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common).ShowFloatingText("2051");
    }
}
