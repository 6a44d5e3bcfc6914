/*
 * Runs a lock panel that mixes a five-column dial code with a 48-tile pairing game. CloseInit
 * wires every candy button and deals the tile kinds in random order. Btn_ItemClick turns one
 * column's digit and slides its strip. When the digits spell m_Key, it removes the M2Bird bag
 * item, saves OpenM9Box1 and shows the skip object. Btn_CandyClick pairs tiles of the same kind,
 * and clearing the last pair calls LockOpen. The shared state is m_MyKey, m_CandyKeys and
 * m_NowSelectIndex.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class M9Box : LockBase
{
    public Image[] m_PaintParts;
    public Image[] m_CandyImages;
    public Image[] m_Triggers;
    public Sprite[] m_CandySprites;
    public RectTransform[] m_VerticalTrans;
    public GameObject m_CloseGo;
    public GameObject m_SkipGo;

    /// <summary>
    /// One digit from 0 to 4 per column. The digits are joined in order and compared with m_Key as
    /// a string.
    /// </summary>
    int[] m_MyKey = new int[5];
    string m_Key = "11221";
    /// <summary>
    /// Holds the kind of each tile, from 0 to 11, or -1 once the tile is matched. The dealing loop
    /// indexes m_CandyImages by this length, so there must be at least 48 images.
    /// </summary>
    int[] m_CandyKeys = new int[48];
    /// <summary>
    /// A value of -1 means no tile is selected.
    /// </summary>
    int m_NowSelectIndex = -1;
    protected override void OpenInit()
    {
        for (int i = 0; i < m_PaintParts.Length; i++)
        {
            m_PaintParts[i].raycastTarget = true;
        }

        for (int i = 0; i < m_CandyImages.Length; i++)
        {
            m_CandyImages[i].InVisiable();
        }

        m_CloseGo.SetActive(false);
    }

    protected override void CloseInit()
    {
        if (GameDataManager.Instance.GetOpreationData("OpenM9Box1"))
        {
            m_CloseGo.SetActive(false);
            m_SkipGo.SetActive(true);
        }

        List<int> kindList = new List<int>();
        for (int i = 0; i < m_CandyImages.Length; i++)
        {
            int temp = i;
            m_CandyImages[i].GetComponent<Button>().onClick.AddListener(() =>
              {
                  Btn_CandyClick(temp);
              });
            // i % 12 gives each of the 12 kinds four times across 48 tiles, so every kind forms
            // exactly two pairs.
            kindList.Add(i % 12);
        }

        for (int i = 0; i < m_CandyKeys.Length; i++)
        {
            // Each kind is drawn at random and then removed from kindList, which shuffles the
            // list. Every entry is used exactly once.
            int temp = Random.Range(0, kindList.Count);
            m_CandyKeys[i] = kindList[temp];
            kindList.RemoveAt(temp);
            m_CandyImages[i].sprite = m_CandySprites[m_CandyKeys[i]];
        }
    }

    protected override void LockOpen()
    {
        base.LockOpen();
        for (int i = 0; i < m_CandyImages.Length; i++)
        {
            m_CandyImages[i].InVisiable();
        }

        for (int i = 0; i < m_PaintParts.Length; i++)
        {
            m_PaintParts[i].raycastTarget = true;
        }
        SoundManager.Instance.PlayEffect(SoundName.effect_opendoor);
    }

    public void Btn_ItemClick(int index)
    {
        // The digit wraps around within 0 to 4. For example, 4 becomes 5 % 5 = 0.
        m_MyKey[index] = ++m_MyKey[index] % m_MyKey.Length;
        // Each digit step moves the strip 80 units. Digit 0 sits at y -400 and digit 4 sits at y
        // -80.
        m_VerticalTrans[index].DOAnchorPosY(-400 + m_MyKey[index] * 80, 0.1f);

        string temp = string.Empty;
        for (int i = 0; i < m_MyKey.Length; i++)
        {
            temp += m_MyKey[i];
        }

        // For example, "11221" needs the five columns advanced 1, 1, 2, 2 and 1 times, counted
        // modulo 5.
        if (m_Key != temp)
        {
            return;
        }

        WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).DeleteItem("M2Bird");

        GameDataManager.Instance.SaveOperationData("OpenM9Box1");
        m_CloseGo.SetActive(false);
        m_SkipGo.SetActive(true);
    }

    public void Btn_CandyClick(int index)
    {
        // On the first click, the tile is selected and greyed. Clicking the same tile again clears
        // the selection.
        if (m_NowSelectIndex == -1)
        {
            m_NowSelectIndex = index;
            m_CandyImages[m_NowSelectIndex].color = Color.grey;
        }
        else if (m_NowSelectIndex == index)
        {
            m_CandyImages[m_NowSelectIndex].color = Color.white;
            m_NowSelectIndex = -1;
        }
        else if (m_CandyKeys[m_NowSelectIndex] == m_CandyKeys[index])
        {
            // On a match, both tiles are hidden and set to -1. A -1 tile can only match another -1
            // tile, and both of those are already hidden.
            m_CandyImages[m_NowSelectIndex].Hide();
            m_CandyImages[index].Hide();
            m_CandyKeys[m_NowSelectIndex] = m_CandyKeys[index] = -1;
            m_NowSelectIndex = -1;

            // Any remaining value other than -1 means pairs are left, so LockOpen runs only after
            // all 48 tiles are cleared.
            for (int i = 0; i < m_CandyKeys.Length; i++)
            {
                if (m_CandyKeys[i] != -1)
                {
                    return;
                }
            }

            LockOpen();
        }
        else
        {
            // On a mismatch, the selection moves to the newly clicked tile instead of being
            // cleared.
            m_CandyImages[m_NowSelectIndex].color = Color.white;
            m_NowSelectIndex = index;
            m_CandyImages[m_NowSelectIndex].color = Color.grey;
        }
    }
}
