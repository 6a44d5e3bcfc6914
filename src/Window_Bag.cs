/*
 * Runs an inventory strip of item slots under a vertical layout. Items are added from saved bag
 * data or on pickup, selected by click, shown in a large icon panel, combined or split, and
 * removed. GetItem and RemoveItem keep m_ItemCount, the saved bag data and the scroll offset in
 * step. Sort then moves empty slots below the filled ones. SelectItem tracks the selection in
 * m_SelectedItem and a pending combination partner in m_lastItemSelect, and Btn_BigIconClick reads
 * both to find a recipe, remove its parts and add the result through GetItem.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A single combine or split recipe. When m_Part2Name is null or empty, only the selected item is
/// removed and both Destroy flags are ignored.
/// </summary>
[System.Serializable]
public class CSInfo
{
    public string m_Part1Name;
    public string m_Part2Name;
    public string m_CombiName;
    /// <summary>
    /// Both flags default to true, so a two-part recipe consumes both inputs unless it turns one
    /// off.
    /// </summary>
    public bool m_Destroy1 = true;
    public bool m_Destroy2 = true;
}

public class Window_Bag : WindowBase
{
    [HideInInspector]
    public CSInfo[] m_CombiInfos;
    [HideInInspector]
    public CSInfo[] m_SplitInfos;
    public Image m_BigIcon;
    public ScrollRect m_ScroolRect;
    public RectTransform m_VerticalTrans;
    public GameObject m_BigGo;
    public GameObject m_BagItemPrefab;

    /// <summary>
    /// Item count above which GetItem and RemoveItem scroll the list by one m_ItemSpacing per extra
    /// item.
    /// </summary>
    private const int ItemCount = 4;

    public BagItem m_SelectedItem { get; private set; }
    private int m_ItemCount { get; set; }

    private VerticalLayoutGroup m_VerticalLayout;
    /// <summary>
    /// Height of one slot plus the layout spacing, truncated to whole units. Example: a height of
    /// 100 and spacing of 10.5 give 110.
    /// </summary>
    private int m_ItemSpacing;
    /// <summary>
    /// Finished fly-in images are kept transparent in this pool and reused, not destroyed.
    /// </summary>
    private Stack<Image> m_FloatingImages = new Stack<Image>();
    /// <summary>
    /// Every slot ever created, filled or empty, in creation order. On-screen order comes from the
    /// sibling order that Sort sets.
    /// </summary>
    private List<BagItem> m_items = new List<BagItem>();
    /// <summary>
    /// Holds the first partner of a possible combination. OpenBig and CloseBig reset it.
    /// </summary>
    private BagItem m_lastItemSelect;

    public override void Init(WindowManager manager, WindowName name)
    {
        base.Init(manager, name);
        m_VerticalLayout = m_VerticalTrans.GetComponent<VerticalLayoutGroup>();
        m_ItemSpacing = (int)((m_BagItemPrefab.transform as RectTransform).sizeDelta.y + m_VerticalLayout.spacing);
        ResetBagInfo();
    }

    public void ResetBagInfo()
    {
        Clear();
        for (int i = 0; i < GameDataManager.Instance.m_BagData.Count; i++)
        {
            ItemInfo info;
            if (GameDataManager.Instance.GetItemInfo(GameDataManager.Instance.m_BagData[i], out info))
            {
                // Added with no fly-in and no save, because these items are already in the saved
                // data being read.
                GetItem(info, false, false);
            }
        }
    }

    /// <summary>
    /// Clicking the selected slot again deselects it, closes its big view or pop, and returns
    /// early. Any other click makes the slot the selection, opens the view for its type, and shows
    /// its name as floating text.
    /// </summary>
    public void SelectItem(BagItem Item)
    {
        ItemInfo ItemInfo = Item.m_Info;
        if (m_SelectedItem == null)
        {
            // With nothing selected, a Combi or Split item without a big sprite is selected
            // without opening the big view.
            if (ItemInfo.m_ItemType == ItemType.Combi || ItemInfo.m_ItemType == ItemType.Split)
            {
                if (ItemInfo.m_BigSprite != null)
                {
                    OpenBig(ItemInfo);
                    // OpenBig clears m_lastItemSelect, so the item is stored after that call as
                    // the first combination partner.
                    m_lastItemSelect = Item;
                }
            }
            else if (ItemInfo.m_ItemType == ItemType.Tip)
            {
                OpenBig(ItemInfo);
            }
            else if (ItemInfo.m_ItemType == ItemType.BagPop)
            {
                OpenBagPop(Item.m_Info);
            }
        }
        else
        {
            m_SelectedItem.UnSelect();
            if (m_SelectedItem == Item)
            {
                // While the big view is open, closing it also clears the selection and the
                // partner.
                if (m_BigGo.activeInHierarchy)
                {
                    CloseBig();
                }
                else if (m_SelectedItem.m_Info.m_ItemType == ItemType.BagPop)
                {
                    UIRoot.Instance.ClosePop();
                }

                m_SelectedItem = null;
                return;
            }
            else
            {
                // Tip and Split replace the big view and drop any pending partner through OpenBig.
                if (ItemInfo.m_ItemType == ItemType.Tip)
                {
                    OpenBig(ItemInfo);
                }
                else if (ItemInfo.m_ItemType == ItemType.Split)
                {
                    OpenBig(ItemInfo);
                }
                else if (ItemInfo.m_ItemType == ItemType.Combi)
                {
                    if (ItemInfo.m_BigSprite != null)
                    {
                        // If the previous item and this one form a recipe, the big view stays on
                        // the previous item, which m_lastItemSelect keeps. Example: with A
                        // selected, then B, and a recipe A+B, the view keeps A's icon while B
                        // becomes the selection, ready for Btn_BigIconClick.
                        if (m_lastItemSelect == null
                         || !ContaionCombiInfo(m_lastItemSelect.m_Info, ItemInfo))
                        {
                            OpenBig(ItemInfo);
                            m_lastItemSelect = Item;
                        }
                    }
                }
                else if (ItemInfo.m_ItemType == ItemType.BagPop)
                {
                    OpenBagPop(ItemInfo);
                }
                else if (m_BigGo.activeInHierarchy)
                {
                    CloseBig();
                }
            }
        }

        m_SelectedItem = Item;
        m_SelectedItem.Select();

        var commonWindow = WindowManager.Instance.OpenWindow<Window_Common>(WindowName.Window_Common);
        commonWindow.ShowFloatingText(Item.m_Info.m_ItemName);
    }

    /// <summary>
    /// The count is raised before the scroll check, so the item that crosses ItemCount already
    /// scrolls the list.
    /// </summary>
    public BagItem GetItem(ItemInfo Info, bool Floating = true, bool SaveData = true)
    {
        if (SaveData)
        {
            GameDataManager.Instance.SaveGetBagData(Info.m_ItemName);
        }

        m_ItemCount++;
        // An active empty slot is preferred. Slots hidden by RemoveItem are taken only when no
        // active empty slot exists.
        BagItem Item = m_items.Find(a => { return a.m_Info == null; });
        if (Item == null)
        {
            Item = AddItem();
        }
        else
        {
            var activeEmptyItems = m_items.FindAll(a => { return a.m_Info == null && a.gameObject.activeInHierarchy; });
            if (activeEmptyItems.Count > 0)
            {
                Item = activeEmptyItems[0];
            }
        }
        Item.Refresh(Info);
        Sort();

        if (m_ItemCount > ItemCount)
        {
            // The ScrollRect is Unrestricted during the tween so its elastic bounds do not pull
            // the content back, and it returns to Elastic on completion. Example: 6 items with a
            // spacing of 110 move the content to y = 220.
            m_ScroolRect.movementType = ScrollRect.MovementType.Unrestricted;
            int delta = m_ItemSpacing * (m_ItemCount - ItemCount);
            // Kills any unfinished scroll, so the new tween starts from the current position.
            m_VerticalTrans.DOKill();
            m_VerticalTrans.DOAnchorPosY(delta, 0.1f).OnComplete(() =>
            {
                m_ScroolRect.movementType = ScrollRect.MovementType.Elastic;
            });
        }

        if (Floating)
        {
            // The slot icon stays hidden until the fly-in image lands on it.
            Item.m_Icon.enabled = false;
            CoroutineManager.Instance.DelayStart(1, () => FloatingImage(Item));

            SoundManager.Instance.PlayEffect(SoundName.effect_pickup);
        }

        return Item;
    }

    /// <summary>
    /// Needs a current selection when Destroy is true. With false, nothing changes.
    /// </summary>
    public void UseItem(bool Destroy = true)
    {
        if (Destroy)
        {
            m_SelectedItem.UnSelect();
            RemoveItem(m_SelectedItem);
            Sort();
            m_SelectedItem = null;
        }
    }

    public bool IsSelect(string name)
    {
        if (m_SelectedItem != null && m_SelectedItem.m_Info.m_ItemName.Equals(name))
        {
            return true;
        }

        return false;
    }

    public bool GetItem(string name, out BagItem item)
    {
        // Empty slots are skipped, and with duplicate names the first slot in creation order is
        // returned.
        item = m_items.Find(a => { return a.m_Info != null && a.m_Info.m_ItemName.Equals(name); });
        return item == null ? false : true;
    }

    public void DeleteItem(string name)
    {
        BagItem item;
        if (GetItem(name, out item))
        {
            if (m_SelectedItem == item)
            {
                item.UnSelect();
                m_SelectedItem = null;
            }

            RemoveItem(item);
            Sort();
        }
    }

    public void Sort()
    {
        // Empty slots go to the end in m_items order, so filled slots keep their relative order at
        // the top of the layout.
        for (int i = 0; i < m_items.Count; i++)
        {
            if (m_items[i].m_Info == null)
            {
                m_items[i].transform.SetAsLastSibling();
            }
        }
    }

    public void Clear()
    {
        CloseBig();
        if (m_SelectedItem != null)
        {
            m_SelectedItem.UnSelect();
        }
        for (int i = 0; i < m_items.Count; i++)
        {
            if (m_items[i].m_Info != null)
            {
                // Slots are emptied, not destroyed, and stay in m_items for reuse.
                m_items[i].Clear();
            }
        }
        m_ItemCount = 0;
    }

    private BagItem AddItem()
    {
        Transform trans = Instantiate(m_BagItemPrefab).transform;
        trans.SetParent(m_VerticalTrans, false);
        BagItem item = trans.GetComponent<BagItem>();
        item.Init(this);
        m_items.Add(item);
        return item;
    }

    private void FloatingImage(BagItem Item)
    {
        Image Floating;
        // New images ignore raycasts, so they never block clicks on slots.
        if (m_FloatingImages.Count > 0)
        {
            Floating = m_FloatingImages.Pop();
        }
        else
        {
            Floating = new GameObject("Floating", typeof(Image)).GetComponent<Image>();
            Floating.raycastTarget = false;
            Floating.transform.SetParent(transform, false);
        }

        RectTransform trans = Floating.rectTransform;
        trans.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Floating.sprite = Item.m_Info.m_Sprite;
        Floating.color = Color.white;

        // Over 0.4 s the image moves to the slot icon. On arrival the icon is shown, and the image
        // is made transparent and returned to the pool.
        trans.DOMove(Item.m_IconTrans.position, 0.4f).OnComplete(()=> {
            Item.m_Icon.enabled = true;
            Floating.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            m_FloatingImages.Push(Floating);
        });
    }

    /// <summary>
    /// While at least ItemCount items remain, the slot is hidden so the list shrinks. Example: with
    /// a spacing of 110, going from 6 to 5 items hides the slot and scrolls to 110. Going from 4 to
    /// 3 leaves the empty slot shown and does not scroll.
    /// </summary>
    private void RemoveItem(BagItem Item)
    {
        GameDataManager.Instance.SaveUseBagData(Item.m_Info.m_ItemName);
        m_ItemCount--;
        Item.Clear();
        if (m_ItemCount >= ItemCount)
        {
            Item.gameObject.SetActive(false);
            m_ScroolRect.movementType = ScrollRect.MovementType.Unrestricted;
            int delta = m_ItemSpacing * (m_ItemCount - ItemCount);
            m_VerticalTrans.DOKill();
            m_VerticalTrans.DOAnchorPosY(delta, 0.1f).OnComplete(() =>
            {
                m_ScroolRect.movementType = ScrollRect.MovementType.Elastic;
            });
        }
    }

    private void OpenBagPop(ItemInfo info)
    {
        m_BigIcon.sprite = null;
        m_BigGo.SetActive(false);
        MissionManager.Instance.OpenBagPop(info.m_ItemName);
    }

    /// <summary>
    /// Drops the selection only when its name matches the closed pop.
    /// </summary>
    public void CloseBagPop(string ItemName)
    {
        if (m_SelectedItem != null && ItemName.Equals(m_SelectedItem.m_Info.m_ItemName))
        {
            m_SelectedItem.UnSelect();
            m_SelectedItem = null;
        }
    }

    private void OpenBig(ItemInfo Info)
    {
        m_BigIcon.color = Color.white;
        m_lastItemSelect = null;
        m_BigIcon.sprite = Info.m_BigSprite;
        m_BigIcon.SetNativeSize();
        m_BigGo.SetActive(true);
    }

    private void CloseBig()
    {
        if (m_SelectedItem != null)
        {
            m_SelectedItem.UnSelect();
        }
        m_SelectedItem = m_lastItemSelect = null;
        m_BigIcon.sprite = null;
        m_BigGo.SetActive(false);
    }

    /// <summary>
    /// True if a combination recipe takes the two names in either order.
    /// </summary>
    private bool ContaionCombiInfo(ItemInfo last, ItemInfo now)
    {
        for (int i = 0; i < m_CombiInfos.Length; i++)
        {
            if (m_CombiInfos[i].m_Part1Name.Equals(last.m_ItemName) && m_CombiInfos[i].m_Part2Name.Equals(now.m_ItemName))
            {
                return true;
            }
            else if (m_CombiInfos[i].m_Part1Name.Equals(now.m_ItemName) && m_CombiInfos[i].m_Part2Name.Equals(last.m_ItemName))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// For Combi, finds the pair of m_lastItemSelect and m_SelectedItem in either order, so
    /// m_lastItemSelect must be set. For Split, finds the first entry whose m_Part1Name is the
    /// selection. Other types and misses log a warning and return false.
    /// </summary>
    private bool GetCSInfo(out CSInfo CSInfo)
    {
        CSInfo = null;
        if (m_SelectedItem.m_Info.m_ItemType == ItemType.Combi)
        {
            for (int i = 0; i < m_CombiInfos.Length; i++)
            {
                string selectedItemStr = m_SelectedItem.m_Info.m_ItemName;
                string lastItemStr = m_lastItemSelect.m_Info.m_ItemName;
                if ((m_CombiInfos[i].m_Part1Name.Equals(lastItemStr) && m_CombiInfos[i].m_Part2Name.Equals(selectedItemStr))
                    || (m_CombiInfos[i].m_Part2Name.Equals(lastItemStr) && m_CombiInfos[i].m_Part1Name.Equals(selectedItemStr)))
                {
                    CSInfo = m_CombiInfos[i];
                    break;
                }
            }
        }
        else if (m_SelectedItem.m_Info.m_ItemType == ItemType.Split)
        {
            for (int i = 0; i < m_SplitInfos.Length; i++)
            {
                if (m_SplitInfos[i].m_Part1Name.Equals(m_SelectedItem.m_Info.m_ItemName))
                {
                    CSInfo = m_SplitInfos[i];
                    break;
                }
            }
        }

        if (CSInfo != null)
        {
            return true;
        }

        Debug.LogWarning("不存在组合／拆解道具：" + m_SelectedItem.m_Info.m_ItemName);
        return false;
    }

    /// <summary>
    /// Requires a selection, and Tip items do nothing. Without a stored partner, the selection
    /// stands in for it, so a single Split item can be split. A lone Combi item works only if a
    /// recipe names it twice.
    /// </summary>
    public void Btn_BigIconClick()
    {
        if (m_SelectedItem.m_Info.m_ItemType == ItemType.Tip)
        {
            return;
        }

        if (m_lastItemSelect == null)
        {
            m_lastItemSelect = m_SelectedItem;
        }

        CSInfo info;
        if (!GetCSInfo(out info))
        {
            return;
        }

        // The cast yields the ItemInfo that is shown here and then added to the bag.
        ItemInfo ItemInfo = (ItemInfo)info;
        m_BigIcon.sprite = ItemInfo.m_BigSprite;
        m_BigIcon.SetNativeSize();


        if (string.IsNullOrEmpty(info.m_Part2Name))
        {
            RemoveItem(m_SelectedItem);
        }
        else
        {
            BagItem Item1;
            BagItem Item2;
            // The inputs are mapped to the recipe parts by name, so the Destroy flags hit the
            // right item whichever one was clicked first.
            if (m_SelectedItem.m_Info.m_ItemName.Equals(info.m_Part1Name))
            {
                Item1 = m_SelectedItem;
                Item2 = m_lastItemSelect;
            }
            else
            {
                Item1 = m_lastItemSelect;
                Item2 = m_SelectedItem;
            }

            if (info.m_Destroy1)
            {
                RemoveItem(Item1);
            }
            if (info.m_Destroy2)
            {
                RemoveItem(Item2);
            }
        }                 
        Sort();

        // The result is added with a fly-in and a save, like a pickup, and may take a slot just
        // emptied above.
        GetItem(ItemInfo);
        Sort();

        m_SelectedItem.UnSelect();
        m_lastItemSelect = null;
        CloseBig();
    }

    public void Btn_CloseBig()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);
        CloseBig();
    }
}
