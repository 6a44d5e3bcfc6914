/*
 * An item lying in a scene or pop-up: a tap picks it up into the bag and saves its "Get..."
 * operation, so it stays taken; Init hides an item already taken.
 */
using UnityEngine;

public class ItemData : OperationBase
{
    /// <summary>
    /// The bag item the tap gives.
    /// </summary>
    public string m_ItemName;

    public override void Init()
    {
        base.Init();
        if (m_Value == 1)
        {
            gameObject.SetActive(false);
        }
    }

    protected override void OperationDone()
    {
        ItemInfo item;
        if (GameDataManager.Instance.GetItemInfo(m_ItemName, out item))
        {
            WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).GetItem(item, true, true);
        }
        gameObject.SetActive(false);
    }
}
