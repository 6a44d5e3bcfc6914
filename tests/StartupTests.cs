/*
 * Holds the helpers the start-up, services and start window tests share, and the start-up tests
 * themselves. StartWithServer starts a local time server, points both game server hosts at it
 * through an environment variable, and steps frames until GameDataManager holds a server time. It
 * then removes both the mapping and the server again. Exceptions and Errors read the host log but
 * drop the mission preload failure, and Errors also drops failed server requests, so tests can
 * demand an empty list. The other helpers open windows laid out for tests, press dialog buttons,
 * fake a phone shake or write save files before a restart with keepSave.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>What the start-up, services and start window tests share.</summary>
static partial class Play
{
    /// <summary>
    /// MissionManager's preload of a mission prefab that no test registered: its callback gets no
    /// asset (src/MissionManager.cs:31).
    /// </summary>
    static bool PreloadNoise(string message)
    {
        // Only a NullReferenceException whose first stack frame lies in MissionManager's Init
        // matches, so any other null reference still counts.
        return message.StartsWith("System.NullReferenceException: Object reference not set to an instance of an object."
            + Environment.NewLine + "   at MissionManager.<Init>");
    }

    /// <summary>The exceptions the game logged, less that preload noise.</summary>
    public static string[] Exceptions()
    {
        return Host.Log.Where(l => l.type == LogType.Exception && !PreloadNoise(l.message)).Select(l => l.message).ToArray();
    }

    /// <summary>The errors and exceptions the game logged, less that noise and the failed server requests.</summary>
    public static string[] Errors()
    {
        // "Request Server Failled" is matched as spelled in the log, and appears whenever no
        // server answers.
        return Game.Errors().Where(e => !PreloadNoise(e) && !e.StartsWith("Request Server Failled")).ToArray();
    }

    /// <summary>Starts the game (by start, else Game.Start) with the time server stand-in reachable, and runs until its answer came.</summary>
    public static GameManager StartWithServer(bool keepSave = false, Func<bool, GameManager> start = null)
    {
        // The port TimeServer returns is the one both hosts are mapped to.
        int port = TimeServer.Start(0);
        Environment.SetEnvironmentVariable("GAME_SERVER_HOST_MAP", "api.gamestudio.example=127.0.0.1:" + port + ",api.cn.gamestudio.example=127.0.0.1:" + port);
        try
        {
            var gm = start != null ? start(keepSave) : Game.Start(keepSave);
            // The wait ends after at most 300 frames; if no answer came, ServerTime stays null and
            // later assertions fail.
            for (int i = 0; i < 300 && GameDataManager.Instance.ServerTime == null; i++) Host.Step();
            return gm;
        }
        finally
        {
            // The mapping is cleared and the server stopped even if start throws, and requests
            // made afterwards find no server.
            Environment.SetEnvironmentVariable("GAME_SERVER_HOST_MAP", null);
            TimeServer.Stop();
        }
    }

    public static Window_Start StartWindow()
    {
        return Game.Window<Window_Start>(WindowName.Window_Start);
    }

    /// <summary>Btn_Start into a new save's scene, Mission2, laid out with no operations.</summary>
    public static MissionBase EnterMission2()
    {
        // Registering the Mission2 layout first lets the load started by Btn_Start find its
        // prefab, and three frames let it finish.
        Game.Mission<Mission2>();
        StartWindow().Btn_Start();
        Host.Frames(3);
        return MissionManager.Instance.m_MissionNow;
    }

    /// <summary>The AudioSources SoundManager adds, in its order: BGM, rain, effects.</summary>
    public static AudioSource[] Sources()
    {
        return SoundManager.Instance.GetComponents<AudioSource>();
    }

    /// <summary>The hint window, laid out with one buy label a product, opened as the HUD does.</summary>
    public static Window_Tips OpenTips()
    {
        var prefab = Host.FindPrefab("prefabs", "Window_Tips").GetComponent<Window_Tips>();
        // Keeping one buy label for each ProductName value lines the label indices up with the
        // product indices Btn_BuyGold takes.
        prefab.m_BuyNumTexts = prefab.m_BuyNumTexts.Take(Enum.GetValues<ProductName>().Length).ToArray();
        prefab.m_TipItemPrefab = Layout.Child<TipItem>(prefab.transform).gameObject;
        return WindowManager.Instance.OpenWindow<Window_Tips>(WindowName.Window_Tips);
    }

    /// <summary>Opens the brew drawer and shakes the phone once it stands open.</summary>
    public static void Brew(Window_Start start)
    {
        start.Btn_DrewClick();
        // Half a second lets the drawer finish opening, the same wait Job12 uses before checking
        // its position.
        Host.Run(0.5f);
        Shake();
    }

    /// <summary>Tilts the phone up for one frame.</summary>
    public static void Shake()
    {
        // An upward tilt lasts exactly one Host.Step, so the game sees a single shake.
        Input.acceleration = new Vector3(0f, 1f, 0f);
        Host.Step();
        Input.acceleration = Vector3.zero;
    }

    public static string Text(TextID id)
    {
        // Text IDs are looked up by the enum's integer value written as a string.
        return LanguageManager.Instance.GetText(((int)id).ToString());
    }

    public static Window_CW Dialog()
    {
        return Game.Window<Window_CW>(WindowName.Window_CW);
    }

    /// <summary>Taps Yes on the dialog once it has opened, and runs until it has closed.</summary>
    public static void Yes()
    {
        // The waits let the dialog finish opening before Yes and finish closing after it.
        Host.Run(0.3f);
        Dialog().Btn_CWYes();
        Host.Run(0.3f);
    }

    public static void WriteSave(string file, string text)
    {
        File.WriteAllText(Path.Combine(Game.DataPath, file), text);
    }
}

public class StartupTests
{
    [Fact]
    public void Job1_Start_LoadsEveryBundleThenInitOpensTheStartWindow()
    {
        Game.Start();
        // Exactly five bundles report being loaded.
        Assert.Equal(5, Host.Log.Count(l => l.message.StartsWith("AssetBundle loaded")));
        Assert.NotNull(UIRoot.Instance);
        Assert.NotNull(GameDataManager.Instance);
        Assert.NotNull(LanguageManager.Instance);
        Assert.NotNull(IAPManager.Instance);
        Assert.NotNull(NotificationManager.Instance);
        Assert.NotNull(MissionManager.Instance);
        Assert.True(Play.StartWindow().gameObject.activeSelf);
        Assert.Empty(Play.Errors());
    }

    [Fact]
    public void Job2_ServerAnswer_SetsServerTimeAndStartsTheSignCountdown()
    {
        Game.Reset();
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // The save holds a sign time one hour back, so the countdown should read "00:59:" once the
        // server time arrives.
        Play.WriteSave(AppConst.SettingFile, "{\"LastSignTime\":" + (now - 3600) + ",\"WatchAdCount\":7,\"SaveDiscountTime\":true,\"DiscountTime\":123}");
        Play.StartWithServer(keepSave: true);
        Host.Frames(2);
        var data = GameDataManager.Instance;
        Assert.InRange(data.ServerTime.Value, now, now + 60);
        Assert.Equal(123, data.DiscountTime);
        // The server answer resets WatchAdCount to 0 and stamps LastWatchAdTime with the server
        // time, while DiscountTime keeps the saved 123.
        Assert.Equal(0, data.WatchAdCount);
        Assert.Equal(data.ServerTime, data.LastWatchAdTime);
        Assert.StartsWith("00:59:", Play.StartWindow().m_SignTimeText.text);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job2_NoServer_FallsBackToTheDefaultAndRetries()
    {
        Game.Start();
        Func<int> failures = () => Host.Log.Count(l => l.message.StartsWith("Request Server Failled"));
        // After the first failed request, 5 more seconds bring no retry; the second failure must
        // come within the next 600 frames.
        for (int i = 0; i < 600 && failures() < 1; i++) Host.Step();
        Host.Run(5f);
        Assert.Equal(1, failures());
        for (int i = 0; i < 600 && failures() < 2; i++) Host.Step();
        var data = GameDataManager.Instance;
        Assert.Equal(2, failures());
        // With no answer the defaults hold: no server time, ads shown, the discount time saved and
        // an empty sign countdown.
        Assert.Null(data.ServerTime);
        Assert.True(data.IsShowAd);
        Assert.True(data.SaveDiscountTime);
        Assert.Equal(string.Empty, Play.StartWindow().m_SignTimeText.text);
    }

    [Fact]
    public void Job3_Saves_SurviveARestart()
    {
        Game.Start();
        var data = GameDataManager.Instance;
        data.GoldCount = 12;
        data.IsOpenSound = false;
        data.SaveMissionData(AppConst.LastSceneTag, 5);
        data.SaveOperationData("GetM7Sword");
        data.SaveGetBagData("M1Box");
        data.SavePurchaseInfo("BuyAd");
        Game.Start(keepSave: true);
        data = GameDataManager.Instance;
        Assert.Equal(12, data.GoldCount);
        Assert.False(data.IsOpenSound);
        // Language is never set in this test, so 2 is the value a new save starts with.
        Assert.Equal(2, data.Language);
        Assert.Equal(5, data.GetMissionData(AppConst.LastSceneTag));
        Assert.True(data.GetOpreationData("GetM7Sword"));
        Assert.Equal(new[] { "M1Box" }, data.m_BagData);
        Assert.True(data.GetPurchaseInfo("BuyAd"));
    }

    [Fact]
    public void BrokenOrMissingSaveFiles_GiveTheDefaults()
    {
        Game.Reset();
        foreach (var file in new[] { AppConst.SettingFile, AppConst.MissionFile, AppConst.PurchaseFile })
        {
            // Each of the three save files is cut off mid-JSON.
            Play.WriteSave(file, "{\"keys\":[\"GoldCount\"");
        }
        Game.Start(keepSave: true);
        var data = GameDataManager.Instance;
        Assert.Equal(5, data.GoldCount);
        Assert.True(data.IsOpenSound);
        Assert.Equal(1, data.ChapterIndex);
        Assert.Empty(data.m_MissionDic);
        Assert.Empty(data.m_BagData);
        Assert.Empty(data.m_PurchaseDic);
        // Each broken file logs one error containing that marker text, and none of them throws.
        Assert.Equal(3, Play.Errors().Count(e => e.Contains("损坏")));
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job4_Texts_ChangeLanguageRefreshesTheOpenWindows()
    {
        Game.Start();
        var start = Play.StartWindow();
        Assert.Equal("Start_en", start.m_StartImage.sprite.name);
        Play.EnterMission2();
        var setting = WindowManager.Instance.OpenWindow<Window_Setting>(WindowName.Window_Setting);
        var common = Game.Window<Window_Common>(WindowName.Window_Common);
        Assert.Equal("Setting en", setting.m_TitleText.text);
        // Language button index 1 selects language 3, so the index is not the language number.
        setting.Btn_ChangeLanguage(1);
        Host.Frames(2);
        Assert.Equal(3, GameDataManager.Instance.Language);
        Assert.Equal("Setting de", setting.m_TitleText.text);
        Assert.Equal(LanguageManager.Instance.GetText("201"), common.m_MissionNameText.text);
        // Open windows refresh at once, and the start image follows when the player returns to
        // start.
        Assert.EndsWith(" de", common.m_MissionNameText.text);
        setting.Btn_BackToStart();
        Host.Frames(2);
        Assert.Equal("Start_de", start.m_StartImage.sprite.name);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void BrokenChatTexts_LogAnErrorAndTheOtherTextsStillLoad()
    {
        // The streaming assets are copied to a scratch folder so that only the copy of
        // ChatTexts.json is broken, and the finally block restores the path and deletes the copy.
        var assets = Game.DataPath + "-assets";
        var source = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            var copy = Path.Combine(assets, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy, true);
        }
        File.WriteAllText(Path.Combine(assets, "AssetBundles/Android/gamedatas/ChatTexts.json"), "{");
        Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", assets);
        try
        {
            Game.Start();
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", null);
            Directory.Delete(assets, true);
        }
        Assert.Contains(Game.Errors(), e => e.StartsWith("ChatTexts"));
        Assert.True(Play.StartWindow().gameObject.activeSelf);
        // The broken chat file does not stop the other texts from loading.
        Assert.Equal("Setting en", Play.Text(TextID.Setting));
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void UnknownTextId_LogsAnErrorAndGivesNoText()
    {
        Game.Start();
        Assert.True(string.IsNullOrEmpty(LanguageManager.Instance.GetText("99999")));
        Assert.Contains("ID = 99999 Language Not Found", Game.Errors());
    }

    [Fact]
    public void DataFiles_HoldEveryTextAndItemTheScriptsName()
    {
        Game.Start();
        var dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "src"))) dir = Path.GetDirectoryName(dir);
        // Lines starting with // are dropped so that commented-out calls add no IDs or items.
        string code = string.Join("\n", Directory.GetFiles(Path.Combine(dir, "src"), "*.cs")
            .SelectMany(File.ReadAllLines).Where(l => !l.TrimStart().StartsWith("//")));
        var data = GameDataManager.Instance;
        // Every TextID value, each literal ID passed to the four text calls, IDs 200 to 207 and
        // 143 to 145, and each ID the chat data names must resolve.
        var textIds = Enum.GetValues<TextID>().Select(t => ((int)t).ToString())
            .Concat(Regex.Matches(code, @"(GetText|ShowFloatingText|ShowUnLock|ShowBlackScreen)\(""(\d+)""").Select(m => m.Groups[2].Value))
            .Concat(Enumerable.Range(200, 8).Concat(Enumerable.Range(143, 3)).Select(i => i.ToString()))
            .Concat(data.m_ChatParagraphDic.Values.SelectMany(p => p)).Concat(data.m_ChatInfoDic.Values.Select(v => v[0])).Distinct().ToList();
        // A known literal must be found, which shows the pattern still matches the scripts.
        Assert.Contains("2081", textIds);
        for (int language = 1; language <= 7; language++)
        {
            data.Language = language;
            // InitTexts reloads the texts for the language just set, for each of languages 1 to 7.
            LanguageManager.Instance.InitTexts();
            foreach (var id in textIds)
            {
                Assert.False(string.IsNullOrEmpty(LanguageManager.Instance.GetText(id)), id + " in language " + language);
            }
            foreach (var id in Enum.GetValues<SpriteTextId>())
            {
                // Sprite texts are only requested here, and any failure surfaces through the final
                // Errors check.
                LanguageManager.Instance.GetSpriteText((int)id);
            }
        }
        var bagPops = typeof(BagPopBase).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(BagPopBase)) && Regex.IsMatch(t.Name, @"^M\d")).Select(t => t.Name).ToList();
        // Quoted names of the form M, digits, a capital letter and more word characters count as
        // items, unless they directly follow "Data(" as in the save calls.
        var items = Regex.Matches(code, @"(?<!Data\()""(M\d+[A-Z]\w*)""").Select(m => m.Groups[1].Value).Concat(bagPops).Distinct().ToList();
        Assert.Contains("M13Ointment", items);
        foreach (var item in items)
        {
            Assert.True(data.GetItemInfo(item, out ItemInfo info), item);
            // An item must have the BagPop type exactly when a BagPopBase subclass has its name.
            Assert.True(bagPops.Contains(item) == (info.m_ItemType == ItemType.BagPop), item);
        }
        Assert.Empty(Play.Errors());
    }
}
