/*
 * A four-slot puzzle box: the player places paint blocks from the bag into slots, and a set order
 * unlocks the painting. Slot contents are saved per slot. Init rebuilds the slot images from that
 * saved data, unless the painting is already open, in which case it applies the solved look and
 * stops. Btn_BlockClick either takes a block back out of a slot or puts the selected bag block in.
 * It checks the code after each placement and calls PaintOpen on a match.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class M6TableBox : M1Box
{
    public Image m_PaintImage;
    public Image[] m_BlockImages;
    public Sprite[] m_BlockSprites;

    private Window_Bag m_Bag;
    /// <summary>
    /// Slot contents, where each entry is an index into m_ItemNames and m_BlockSprites, or -1 for
    /// an empty slot.
    /// </summary>
    private int[] m_MyKey = new int[4];
    /// <summary>
    /// Compared to the slot indices joined in slot order, so slot 0 must hold block 3, slot 1 block
    /// 2, slot 2 block 1 and slot 3 block 0.
    /// </summary>
    private string m_Key2 = "3210";

    /// <summary>
    /// Item names in block-index order; Btn_BlockClick maps a selected bag item to the position of
    /// its name here.
    /// </summary>
    private string[] m_ItemNames = new string[] { "M6PaintBlock1", "M6PaintBlock2", "M1PaintBlock3", "M1PaintBlock4" };

    public override void Init(params string[] itemName)
    {
        base.Init(itemName);

        // Once PaintOpen has saved the flag, the box is restored already solved. It returns before
        // the slots are read and before m_Bag is fetched.
        if (GameDataManager.Instance.GetMissionData("OpenM6TableBoxPaint", 0) == 1)
        {
            m_PaintImage.InVisiable(false);
            for (int i = 0; i < m_BlockImages.Length; i++)
            {
                m_BlockImages[i].raycastTarget = false;
            }
            return;
        }

        // 初始化按钮图片
        for (int i = 0; i < m_MyKey.Length; i++)
        {
            // A missing key reads as -1, so slots never filled stay empty and keep their scene
            // default image.
            m_MyKey[i] = GameDataManager.Instance.GetMissionData("SetM6TableBoxBlock" + i, -1);
            if (m_MyKey[i] != -1)
            {
                m_BlockImages[i].sprite = m_BlockSprites[m_MyKey[i]];
                m_BlockImages[i].Visiable();
            }
        }
        // Cached here because both branches of Btn_BlockClick use it.
        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
    }

    protected override void OpenInit()
    {
        m_OpenGo.SetActive(true);
    }

    protected override void LockOpen()
    {
        // 保存操作
        GameDataManager.Instance.SaveOperationData(m_OpreationName);

        // The opened lock consumes this bag item.
        WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).DeleteItem("M1Abacus");

        m_LockOpen = true;
        for (int i = 0; i < m_Triggers.Length; i++)
        {
            m_Triggers[i].raycastTarget = false;
        }
        m_OpenGo.SetActive(true);
        SoundManager.Instance.PlayEffect(SoundName.effect_opendoor);
    }

    public void Btn_BlockClick(int index)
    {
        // 从箱子里面取出方块
        if (m_MyKey[index] != -1)
        {
            ItemInfo item;
            // The block only leaves the slot if its item info is found; otherwise the slot keeps
            // its block.
            if (GameDataManager.Instance.GetItemInfo(m_ItemNames[m_MyKey[index]], out item))
            {
                m_Bag.GetItem(item);
                m_MyKey[index] = -1;
                GameDataManager.Instance.SaveMissionData("SetM6TableBoxBlock" + index, -1);
                m_BlockImages[index].Hide();
            }
        }

        // 放入方块进去
        else
        {
            int itemIndex;
            // Selected items are tested in block order and the first match wins; with no paint
            // block selected the click does nothing.
            if (m_Bag.IsSelect("M6PaintBlock1"))
            {
                itemIndex = 0;
            }
            else if (m_Bag.IsSelect("M6PaintBlock2"))
            {
                itemIndex = 1;
            }
            else if (m_Bag.IsSelect("M1PaintBlock3"))
            {
                itemIndex = 2;
            }
            else if (m_Bag.IsSelect("M1PaintBlock4"))
            {
                itemIndex = 3;
            }
            else return;

            // The bag item is consumed before the slot is saved, so the block moves from bag to
            // box.
            m_Bag.UseItem();
            m_MyKey[index] = itemIndex;
            GameDataManager.Instance.SaveMissionData("SetM6TableBoxBlock" + index, itemIndex);
            m_BlockImages[index].sprite = m_BlockSprites[itemIndex];
            m_BlockImages[index].Show();

            // 检查密码
            String sum = String.Empty;
            // An empty slot adds "-1", so the code can only match when all four slots are filled;
            // for example 3,2,1,0 builds "3210".
            for (int i = 0; i < m_MyKey.Length; i++)
            {
                sum += m_MyKey[i];
            }
           
            if (sum.Equals(m_Key2))
            {
                PaintOpen();
            }
        }
    }

    public void PaintOpen()
    {
        // Saving this flag makes later Init calls take the solved branch.
        GameDataManager.Instance.SaveMissionData("OpenM6TableBoxPaint", 1);
        m_PaintImage.Hide(false);
        for (int i = 0; i < m_BlockImages.Length; i++)
        {
            m_BlockImages[i].Hide(false);
        }
    }
}
