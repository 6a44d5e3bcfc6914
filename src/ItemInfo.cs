/*
 * One bag item as the bag shows it: its key, its kind and its small and big sprites, built by
 * GameDataManager.GetItemInfo from the BagItems row.
 */
using UnityEngine;

public class ItemInfo
{
    public string m_ItemName;

    public ItemType m_ItemType;

    public Sprite m_Sprite;

    public Sprite m_BigSprite;

    public ItemInfo(string name, ItemType type)
    {
        m_ItemName = name;
        m_ItemType = type;
    }

    /// <summary>
    /// The item a combine or split recipe makes: its m_CombiName looked up in the bag data.
    /// </summary>
    public static explicit operator ItemInfo(CSInfo info)
    {
        ItemInfo item;
        GameDataManager.Instance.GetItemInfo(info.m_CombiName, out item);
        return item;
    }
}
