/*
 * Builds text and sprite lookup tables from four JSON assets in the gamedatas bundle. In each row
 * Texts[0] is the key and the column for the chosen language is the value. The language index
 * comes from GameDataManager, or from the system language when it is -1, and is then saved. Chat
 * rows also hand two fixed columns to GameDataManager, and sprite rows are keyed by position.
 * ChangeLanguage simply reruns InitTexts.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
    /// <summary>
    /// Plain, item and chat texts share this one table, so a key must be unique across all three
    /// files or Add throws.
    /// </summary>
    private Dictionary<string, string> m_TextDic = new Dictionary<string, string>();
    private Dictionary<int, string> m_SpriteDic = new Dictionary<int, string>();

    public static LanguageManager Instance { get; private set; }

    public void Init()
    {
        Instance = this;
        InitTexts();
    }

    public void InitTexts()
    {
        // Clearing first lets InitTexts run again on a language change without duplicate-key
        // exceptions.
        m_TextDic.Clear();
        m_SpriteDic.Clear();

        TextAsset textAsset = AssetBundleManager.Instance.LoadAsset<TextAsset>(AssetBundleNames.gamedatas, "LanguageText");
        LanguageInfos infos = null;
        LanguageInfos chatInfos = null;
        LanguageInfos itemInfos = null;
        LanguageInfos spriteInfos = null;

        //普通文本
        try
        {
            // A parse error, or a missing asset whose text access throws, is logged and leaves
            // that table null, so its loop below adds nothing.
            infos = JsonUtility.FromJson<LanguageInfos>(textAsset.text);
        }
        catch (Exception e)
        {
            Debug.LogError("LanguageText转换出错： " + e);
        }

        //聊天文本
        textAsset = AssetBundleManager.Instance.LoadAsset<TextAsset>(AssetBundleNames.gamedatas, "ChatTexts");
        try
        {
            chatInfos = JsonUtility.FromJson<LanguageInfos>(textAsset.text);
        }
        catch (Exception e)
        {
            Debug.LogError("ChatTexts转换出错： " + e);
        }

        //物品文本
        textAsset = AssetBundleManager.Instance.LoadAsset<TextAsset>(AssetBundleNames.gamedatas, "ItemNames");
        try
        {
            itemInfos = JsonUtility.FromJson<LanguageInfos>(textAsset.text);
        }
        catch (Exception e)
        {
            Debug.LogError("ItemNames转换出错： " + e);
        }

        //语言切换
        var languageIndex = GameDataManager.Instance.Language;
        // -1 means no language chosen yet; the system language is used and stored.
        if (languageIndex == -1)
        {
            var languageNow = GetNowLanguage();
            GameDataManager.Instance.Language = languageNow;
            languageIndex = languageNow;
        }

        for (int i = 0; infos != null && i < infos.Infos.Length; i++)
        {
            // With index 2, a row whose Texts are [key, a, b, c] maps key to b.
            m_TextDic.Add(infos.Infos[i].Texts[0], infos.Infos[i].Texts[languageIndex]);
        }

        for (int i = 0; itemInfos != null && i < itemInfos.Infos.Length; i++)
        {
            m_TextDic.Add(itemInfos.Infos[i].Texts[0], itemInfos.Infos[i].Texts[languageIndex]);
        }

        //对话
        var texts = new Dictionary<string, string[]>();
        for (int i = 0; chatInfos != null && i < chatInfos.Infos.Length; i++)
        {
            m_TextDic.Add(chatInfos.Infos[i].Texts[0], chatInfos.Infos[i].Texts[languageIndex]);
            var text = new string[2];
            // Columns 8 and 9 are taken whatever the language, so each chat row needs at least ten
            // entries.
            text[0] = chatInfos.Infos[i].Texts[8];
            text[1] = chatInfos.Infos[i].Texts[9];
            texts.Add(chatInfos.Infos[i].Texts[0], text);
        }
        // Called even when the chat file failed to parse, with an empty dictionary.
        GameDataManager.Instance.InitChatInfoData(texts);

        //精灵文本
        textAsset = AssetBundleManager.Instance.LoadAsset<TextAsset>(AssetBundleNames.gamedatas, "LanguageSprites");
        try
        {
            spriteInfos = JsonUtility.FromJson<LanguageInfos>(textAsset.text);
        }
        catch (Exception e)
        {
            Debug.LogError("LanguageSprites转换出错： " + e);
        }

        // Sprite rows hold no key column, so language 1 reads column 0 and English, index 2, reads
        // column 1.
        languageIndex--;
        for (int i = 0; spriteInfos != null && i < spriteInfos.Infos.Length; i++)
        {
            // Keys are row positions, not text IDs.
            m_SpriteDic.Add(i, spriteInfos.Infos[i].Texts[languageIndex]);
        }
    }

    public string GetText(string id)
    {
        string result = string.Empty;
        // A missing ID is logged and yields an empty string rather than throwing.
        if (!m_TextDic.TryGetValue(id, out result))
        {
            result = string.Empty;
            Debug.LogError(string.Format("ID = {0} Language Not Found", id));
        }

        return result;
    }

    public Sprite GetSpriteText(int id)
    {
        String name;
        // On a missing ID, name stays null and is still passed to LoadAsset.
        if (!m_SpriteDic.TryGetValue(id, out name))
        {
            Debug.LogError(string.Format("ID = {0} Language Not Found", id));
        }

        var sprite = AssetBundleManager.Instance.LoadAsset<Sprite>(AssetBundleNames.textures, name);
        return sprite;
    }

    /// <summary>
    /// Returns a column index from 1 to 7; 0 is never returned because column 0 holds the keys, and
    /// unlisted languages get 2 like English.
    /// </summary>
    public int GetNowLanguage()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
            case SystemLanguage.Chinese:
                {
                    return 1;
                }
            case SystemLanguage.English:
                {
                    return 2;
                }
            case SystemLanguage.German:
                {
                    return 3;
                }
            case SystemLanguage.Russian:
                {
                    return 4;
                }
            case SystemLanguage.French:
                {
                    return 5;
                }
            case SystemLanguage.Japanese:
                {
                    return 6;
                }
            case SystemLanguage.Korean:
                {
                    return 7;
                }
            default:
                {
                    return 2;
                }
        }
    }

    public void ChangeLanguage(Action FinishCallBack)
    {
        StartCoroutine(ChangeLanguageCorotine(FinishCallBack));
    }

    /// <summary>
    /// Everything runs before the first yield, so the callback fires during the ChangeLanguage call
    /// itself.
    /// </summary>
    IEnumerator ChangeLanguageCorotine(Action FinishCallBack)
    {
        UIRoot.Instance.ShowTransLoading();

        InitTexts();

        UIRoot.Instance.CloseLoading(false);
        FinishCallBack();
        yield break;
    }
}

[Serializable]
public class LanguageInfos
{
    public LanguageInfo[] Infos;
}

[Serializable]
public class LanguageInfo
{
    public string[] Texts;
}

[Serializable]
public class SpriteTextInfo
{
    public string Name;
    public Sprite[] Sprites;
}
