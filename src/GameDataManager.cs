/*
 * Keeps the game's saved state in memory and mirrors it to JSON files through FileManager:
 * settings, mission values, bag contents and purchases, plus read-only item and chat tables loaded
 * from an asset bundle. Init must run first; it sets Instance, loads the item table, then each
 * save file and the chat table. Every setter or Save method rewrites its whole file at once, so
 * disk matches memory after each change. SerializationList and SerializationDictionary wrap
 * collections because JsonUtility cannot serialize a bare List or Dictionary as the top-level
 * object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// Field initializers are the values a player gets whenever the settings file is missing or cannot
/// be parsed, such as five gold and Language -1.
/// </summary>
[Serializable]
public class SetttingData
{
    public bool Sound = true;
    public bool Apprise = false;
    public int Language = -1;
    public long LastSignTime = 0;
    public int GoldCount = 5;
    public int WatchAdCount = 0;
    public long LastAdTime = 0;
    public bool SaveDiscountTime = false;
    public long DiscountTime = 0;
}

[Serializable]
public class SerializationList<T>
{
    /// <summary>
    /// SerializeField makes JsonUtility write this private list, giving JSON of the form
    /// {"target":[...]}.
    /// </summary>
    [SerializeField] private List<T> target;

    public SerializationList(List<T> target)
    {
        this.target = target;
    }

    public List<T> ToList()
    {
        return target;
    }
}

[Serializable]
public class SerializationDictionary<TKey, TValue> : ISerializationCallbackReceiver
{
    /// <summary>
    /// keys and values are parallel lists: index i of each holds one entry, filled by
    /// OnBeforeSerialize and read back by OnAfterDeserialize.
    /// </summary>
    [SerializeField] public List<TKey> keys;

    [SerializeField] public List<TValue> values;

    private Dictionary<TKey, TValue> target;

    public SerializationDictionary(Dictionary<TKey, TValue> target)
    {
        this.target = target;
    }

    public Dictionary<TKey, TValue> ToDictionary()
    {
        return target;
    }
    public void OnBeforeSerialize()
    {
        // Dictionary.Keys and Values enumerate in the same order, so the two lists stay paired by
        // index.
        keys = new List<TKey>(target.Keys);
        values = new List<TValue>(target.Values);
    }
    public void OnAfterDeserialize()
    {
        // Pairs only up to the shorter list, so an unmatched trailing key or value is dropped; a
        // repeated key makes Add throw.
        var count = Math.Min(keys.Count, values.Count);
        target = new Dictionary<TKey, TValue>(count);
        for (var i = 0; i < count; ++i)
        {
            target.Add(keys[i], values[i]);
        }
    }
}
public class GameDataManager : MonoBehaviour
{
    public static GameDataManager Instance
    {
        get;
        private set;
    }
    public Dictionary<string, string[]> m_BagItemDic
    {
        get;
        private set;
    }//存储道具信息的Dic<Key,Value<道具名,图片名，类型,大图Id>>

    public Dictionary<string, bool> m_PurchaseDic
    {
        get;
        private set;
    }//商品购买Dic<商品名字，是否购买>


    public Dictionary<string, int> m_MissionDic
    {
        get;
        private set;
    }//关卡数据Dic<Key,Value>

    public Dictionary<string, string[]> m_ChatParagraphDic
    {
        get;
        private set;
    }

    public Dictionary<string, string[]> m_ChatInfoDic
    {
        get;
        private set;
    }

    public List<string> m_BagData
    {
        get;
        private set;
    }
    
    /// <summary>
    /// Null until InitSettingData runs; every setting property below reads or writes through it.
    /// </summary>
    private SetttingData m_SettingData = null;//用户设置
    public bool IsShowAd = true;
    private int m_ChapterIndex = 0;//当前章节
    internal bool m_IsEndTime = false;
    internal int m_EndIndex = 0;
    /// <summary>
    /// Stored in the mission dictionary under "ChapterIndex", not in the settings, so each set
    /// rewrites the mission file.
    /// </summary>
    public int ChapterIndex
    {
        get
        {
            return m_ChapterIndex;
        }
        set
        {
            m_ChapterIndex = value;
            SaveMissionData("ChapterIndex", m_ChapterIndex);
        }
    }
    /// <summary>
    /// Like the other setting properties below, each set writes the whole settings file, so three
    /// assignments in a row mean three writes.
    /// </summary>
    public bool IsApprise
    {
        get
        {
            return m_SettingData.Apprise;
        }
        set
        {
            m_SettingData.Apprise = value;
            SaveSetting();
        }
    }
       
    public bool IsOpenSound
    {
        get
        {
            return m_SettingData.Sound;
        }
        set
        {
            m_SettingData.Sound = value;
            SaveSetting();
        }
    }
    public int Language
    {
        get
        {
            return m_SettingData.Language;
        }
        set
        {
            m_SettingData.Language = value;
            SaveSetting();
        }
    }
    public long LastSignTime
    {
        get
        {
            return m_SettingData.LastSignTime;
        }
        set
        {
            m_SettingData.LastSignTime = value;
            SaveSetting();
        }
    }
    public int GoldCount
    {
        get
        {
            return m_SettingData.GoldCount;
        }
        set
        {
            m_SettingData.GoldCount = value;
            SaveSetting();
        }
    }
    public int WatchAdCount
    {
        get
        {
            return m_SettingData.WatchAdCount;
        }
        set
        {
            m_SettingData.WatchAdCount = value;
            SaveSetting();
        }
    }
    public long LastWatchAdTime
    {
        get
        {
            return m_SettingData.LastAdTime;
        }
        set
        {
            m_SettingData.LastAdTime = value;
            SaveSetting();
        }
    }
    public long DiscountTime
    {
        get
        {
            return m_SettingData.DiscountTime;
        }
        set
        {
            m_SettingData.DiscountTime = value;
            SaveSetting();
        }
    }
    public bool SaveDiscountTime
    {
        get
        {
            return m_SettingData.SaveDiscountTime;
        }
        set
        {
            m_SettingData.SaveDiscountTime = value;
            SaveSetting();
        }
    }

    public long? ServerTime = null;//服务器时间

    internal string m_MissionFileName;
    internal string m_BagFileName;

    public void Init()
    {
        Instance = this;

        //存档 
        m_MissionFileName = AppConst.MissionFile;
        m_BagFileName = AppConst.BagFile;

        //道具
        TextAsset bagAsset = AssetBundleManager.Instance.LoadAsset<TextAsset>(AssetBundleNames.gamedatas, "BagItems");
        // The item table reuses the LanguageInfos shape: each entry's Texts array is stored whole,
        // keyed by its first element, so a repeated item name makes Add throw.
        LanguageInfos bags = JsonUtility.FromJson<LanguageInfos>(bagAsset.text);
        m_BagItemDic = new Dictionary<string, string[]>();
        for (int i = 0; i < bags.Infos.Length; i++)
        {
            m_BagItemDic.Add(bags.Infos[i].Texts[0], bags.Infos[i].Texts);
        }
        // Until this runs, m_SettingData is null and any setting property would throw.
        InitSettingData();
        InitMissionData();
        InitBagData();
        InitChatsData();
        InitPurchaseData();
    }

    /// <summary>
    /// Only checks the balance and opens a dialog; GoldCount is not changed here, and YesCallBack
    /// goes to the confirm window. With GoldCount 5, Num 3 shows the confirm and returns true,
    /// while Num 6 shows the not-enough dialog and returns false.
    /// </summary>
    public bool ChargeGoldUse(int Num, Action YesCallBack)
    {
        if (GoldCount >= Num)
        {
            WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowUseGoldConfirm(Num, YesCallBack);
            return true;
        }
        else
        {
            WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowGoldNotEnough(null);
            return false;
        }
    }

    public bool ChargeGoldSkip(int Num, Action YesCallBack)
    {
        if (GoldCount >= Num)
        {
            WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowSkipConfirm(Num, YesCallBack);
            return true;
        }
        else
        {
            WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowGoldNotEnough(null);
            return false;
        }
    }

    public bool GetItemInfo(string ItemName,out ItemInfo ItemInfo)
    {
        // ItemInfo stays null whenever false is returned.
        ItemInfo = null;
        string[] ItemData;
        if (m_BagItemDic.TryGetValue(ItemName,out ItemData))
        {
            // The row must have at least four entries, and int.Parse throws if the type entry is
            // not a whole number.
            ItemInfo = new ItemInfo(ItemName, (ItemType)int.Parse(ItemData[2]));
            ItemInfo.m_Sprite = AssetBundleManager.Instance.LoadAsset<Sprite>(AssetBundleNames.textures, ItemData[1]);
            // The large sprite is optional: an empty or null name leaves it unloaded.
            if (!string.IsNullOrEmpty(ItemData[3]))
            {
                ItemInfo.m_BigSprite = AssetBundleManager.Instance.LoadAsset<Sprite>(AssetBundleNames.textures, ItemData[3]);
            }
            return true;
        }
        else
        {
            Debug.LogError("没有道具:" + ItemName+"的信息");
        }
        return false;

    }

    #region BagItem
    public void InitBagData()
    {
        // ReadFile yields an empty string for a missing file; whether parsing then throws or gives
        // null, the bag starts empty.
        SerializationList<string> Data = null;
        try
        {
            Data = JsonUtility.FromJson<SerializationList<string>>(FileManager.ReadFile(m_BagFileName));
        }
        catch (Exception e)
        {
            Debug.LogError("道具存档信息损坏！" + e.ToString());
        }
        if (Data == null)
        {
            m_BagData = new List<string>();
        }
        else
        {
            m_BagData = Data.ToList();
        }
    }

    public void SaveGetBagData(string Key)
    {
        // No duplicate check, so the bag can hold the same key more than once.
        m_BagData.Add(Key);
        string Json = JsonUtility.ToJson(new SerializationList<string>(m_BagData));
        FileManager.WriteFile(m_BagFileName, Json);
    }
    public void SaveUseBagData(string Key)
    {
        // List.Remove drops only the first match, so ["A","A"] becomes ["A"]; a key that is not
        // present leaves the list as it is, but the file is still rewritten.
        m_BagData.Remove(Key);
        string Json = JsonUtility.ToJson(new SerializationList<string>(m_BagData));
        FileManager.WriteFile(m_BagFileName, Json);
    }

    public void ClearBag()
    {
        m_BagData.Clear();
        // Deleting the file means the next InitBagData starts with an empty bag.
        FileManager.DeleteFile(m_BagFileName);
        WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).Clear();
    }
    #endregion




    #region Mission
    public void InitMissionData()
    {
        SerializationDictionary<string, int> Data = null;
        try
        {
            Data = JsonUtility.FromJson<SerializationDictionary<string, int>>(FileManager.ReadFile(m_MissionFileName));
        }
        catch (Exception e)
        {
            Debug.LogError("关卡存档损坏！" + e.ToString());
        }
        if (Data == null)
        {
            m_MissionDic = new Dictionary<string, int>();
        }
        else
        {
            m_MissionDic = Data.ToDictionary();
        }
        // A new save has no "ChapterIndex" key, so play starts at chapter 1; assigning the field
        // rather than the property keeps loading from rewriting the file.
        m_ChapterIndex = GetMissionData("ChapterIndex", 1);
    }
    public int GetMissionData(string Key, int defaultValue = 0)
    {
        int value;
        if (m_MissionDic.TryGetValue(Key,out value))
        {
            return value;
        }
        else
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Operation flags share m_MissionDic with mission values: only a stored 1 reads as true, so a
    /// key holding 2 or a missing key gives false.
    /// </summary>
    public bool GetOpreationData(string Key)
    {
        int value;
        if (m_MissionDic.TryGetValue(Key, out value))
        {
            return value == 1 ? true : false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Stores 1, the only value GetOpreationData treats as true, then rewrites the whole mission
    /// file.
    /// </summary>
    public void SaveOperationData(string Key)
    {
        if (m_MissionDic.ContainsKey(Key))
        {
            m_MissionDic[Key] = 1;
        }
        else
        {
            m_MissionDic.Add(Key, 1);
        }
        string Json = JsonUtility.ToJson(new SerializationDictionary<string, int>(m_MissionDic));
        FileManager.WriteFile(m_MissionFileName, Json);
    }

    /// <summary>
    /// Adds or overwrites the value, then rewrites the whole mission file, ChapterIndex included.
    /// </summary>
    public void SaveMissionData(string Key, int value)
    {
        if (m_MissionDic.ContainsKey(Key))
        {
            m_MissionDic[Key] = value;
        }
        else
        {
            m_MissionDic.Add(Key, value);
        }
        string Json = JsonUtility.ToJson(new SerializationDictionary<string, int>(m_MissionDic));
        FileManager.WriteFile(m_MissionFileName, Json);
    }

    #endregion

    #region Setting
    public void InitSettingData()
    {
        try
        {
            // If parsing throws, m_SettingData keeps its earlier value, which is null on the first
            // call, so the check below installs the defaults.
            m_SettingData = JsonUtility.FromJson<SetttingData>(FileManager.ReadFile(AppConst.SettingFile));
        }
        catch(Exception e)
        {
            Debug.LogError("设置存档损坏"+e.ToString());
        }
        if (m_SettingData == null)
        {
            m_SettingData = new SetttingData();
        }
    }

    public void SaveSetting()
    {
        string Json = JsonUtility.ToJson(m_SettingData);
        FileManager.WriteFile(AppConst.SettingFile, Json);
    }

    #endregion

    #region  Purchase
    public void InitPurchaseData()
    {
        SerializationDictionary<string, bool> Data = null;
        try
        {
            Data = JsonUtility.FromJson<SerializationDictionary<string, bool>>(FileManager.ReadFile(AppConst.PurchaseFile));
        }
        catch (Exception e)
        {
            Debug.LogError("购买损坏！" + e.ToString());
        }
        if (Data == null)
        {
            m_PurchaseDic = new Dictionary<string, bool>();
        }
        else
        {
            m_PurchaseDic = Data.ToDictionary();
        }
    }
    public bool GetPurchaseInfo(string Key)
    {
        bool value = false;
        // TryGetValue sets value to false when the key is missing, so unknown items read as not
        // bought.
        if (m_PurchaseDic.TryGetValue(Key, out value))
        {
            return value;
        }
        else
        {
            return value;
        }
    }
	
	public void SavePurchaseInfo(string Key)
    {
		// The indexer adds or overwrites, so a purchase is stored as true again and is never set
		// back to false here.
		m_PurchaseDic[Key] = true;
		
        string Json = JsonUtility.ToJson(new SerializationDictionary<string, bool>(m_PurchaseDic));
        FileManager.WriteFile(AppConst.PurchaseFile, Json);
    }
    #endregion

    public void InitChatsData()
    {
        m_ChatParagraphDic = new Dictionary<string, string[]>();
        TextAsset chatAsset = AssetBundleManager.Instance.LoadAsset<TextAsset>(AssetBundleNames.gamedatas, "Chats");
        LanguageInfos Chats = JsonUtility.FromJson<LanguageInfos>(chatAsset.text);
        for (int j = 0; j < Chats.Infos.Length; j++)
        {
            // Texts[1] holds paragraphs separated by ';': "Hi;Bye" gives two, and "Hi;;Bye" gives
            // three with an empty middle one.
            string[] Paragraphs = Chats.Infos[j].Texts[1].Split(';');
            m_ChatParagraphDic.Add(Chats.Infos[j].Texts[0], Paragraphs);
        }
    }
    public void InitChatInfoData(Dictionary<string, string[]> ChatInfoDic)
    {
        // Stores the caller's dictionary object itself, so later changes the caller makes to it
        // show here.
        m_ChatInfoDic = ChatInfoDic;
    }
}
