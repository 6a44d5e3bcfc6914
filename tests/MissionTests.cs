using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MissionTests
{
    /// <summary>Registers a mission's layout, with no chapter operations.</summary>
    static T Prefab<T>(MissionName name) where T : MissionBase
    {
        var m = Layout.Prefab<T>(name.ToString());
        foreach (var c in m.m_OperationDatas) c.m_ChapterOperationDatas = new OperationBase[0];
        return m;
    }

    /// <summary>Starts the game with the save keys set, registers the mission's layout and opens it.</summary>
    static T Open<T>(MissionName name, Action<T> layout, params string[] saved) where T : MissionBase
    {
        Game.Start();
        Host.Log.Clear();
        Host.FindPrefab("prefabs", "Window_Common").GetComponent<Window_Common>().m_ClickEffectTrans.gameObject.AddComponent<Image>();
        var m = Prefab<T>(name);
        if (layout != null) layout(m);
        foreach (var k in saved) GameDataManager.Instance.SaveOperationData(k);
        GameManager.Instance.StartMission(name);
        Host.Frames(2);
        return (T)MissionManager.Instance.m_MissionNow;
    }

    static MissionBase Now { get { return MissionManager.Instance.m_MissionNow; } }

    static Window_Chat Chat { get { return Game.Window<Window_Chat>(WindowName.Window_Chat); } }

    static Window_Common Common { get { return Game.Window<Window_Common>(WindowName.Window_Common); } }

    /// <summary>A field the game keeps internal, read or set as its own code does.</summary>
    static FieldInfo Field(object target, string field)
    {
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }

    static void Set(object target, string field, object value) { Field(target, field).SetValue(target, value); }

    static object Get(object target, string field) { return Field(target, field).GetValue(target); }

    static void SaveGuides()
    {
        for (int i = 1; i <= 18; i++) GameDataManager.Instance.SavePurchaseInfo("Guide" + i);
    }

    static bool Saved(string key) { return GameDataManager.Instance.GetOpreationData(key); }

    static string Bgm { get { return SoundManager.Instance.GetComponents<AudioSource>()[0].clip.name; } }

    /// <summary>Lets the open chat type its line, then clicks through to its end.</summary>
    static void EndChat()
    {
        Host.Run(1f);
        for (int i = 0; i < 5 && Chat.gameObject.activeSelf; i++) Chat.Btn_ContentClick();
        Host.Frames(2);
    }

    /// <summary>Exceptions the game logged, but the preload callbacks of prefabs no test registered.</summary>
    static void NoFaults()
    {
        var faults = Host.Log.Where(l => l.type == LogType.Exception && !l.message.Contains("Manager.<Init>")).Select(l => l.message).ToArray();
        Assert.True(faults.Length == 0, string.Join("\n", faults));
    }

    /// <summary>A tap at a position of the UI (its centre is 0, 0) on the tutorial mask.</summary>
    static void TapGuide(float x, float y)
    {
        UIRoot.Instance.m_Guide.OnPointerClick(new PointerEventData(null) { position = new Vector2(x + Screen.width / 2f, y + Screen.height / 2f) });
    }

    [Fact]
    public void Job29_Mission1_StoryChatsThenFirstGuideStepSavesGuide1()
    {
        var m = Open<Mission1>(MissionName.Mission1, null);
        Assert.True(Chat.gameObject.activeSelf);
        Assert.Equal("bgm_stardream", Bgm);
        EndChat();
        Assert.True(Saved("WatchChat3"));
        Assert.True(m.m_PanelBed.gameObject.activeSelf);
        EndChat();
        Assert.True(Saved("WatchChat4"));
        Assert.Equal("bgm_dreamscene", Bgm);
        EndChat();
        var guide = UIRoot.Instance.m_Guide;
        Assert.True(guide.gameObject.activeSelf);
        Assert.False(Saved("WatchChat54"));
        Host.Frames(5);
        Assert.False(Chat.gameObject.activeSelf);
        TapGuide(-332, 150);
        Assert.True(GameDataManager.Instance.GetPurchaseInfo("Guide1"));
        Host.Frames(2);
        Assert.True(m.m_PopVase.gameObject.activeSelf);
        Assert.True(guide.gameObject.activeSelf);
        Assert.Equal(new Vector2(-128, 15), guide.m_HoleTrans.anchoredPosition);
        NoFaults();
    }

    [Fact]
    public void Mission1_ChapterCardStaysThreeSeconds()
    {
        var m = Open<Mission1>(MissionName.Mission1, x => SaveGuides(), "WatchChat3", "WatchChat4", "WatchChat45", "WatchChat16");
        Assert.True(Common.m_TitleImage.enabled);
        Assert.Equal("Ch3_en", Common.m_TitleImage.sprite.name);
        Host.Run(2.5f);
        Assert.False(Saved("WatchCh3"));
        Assert.True(Common.m_ScreenImage.raycastTarget);
        Host.Run(1f);
        Assert.True(Saved("WatchCh3"));
        Assert.Equal(3, GameDataManager.Instance.GetMissionData("ScriptChapter"));
        Assert.False(Common.m_ScreenImage.raycastTarget);
        NoFaults();
    }

    [Fact]
    public void Mission1_PaintedRoomShakesIntoChat5ThenChat7WaitsForTheThreeItems()
    {
        var m = Open<Mission1>(MissionName.Mission1, x => SaveGuides(), "WatchChat3", "WatchChat4", "WatchChat45", "DrawM1Paint", "GetM2YanTai", "GetM1XuanPaper");
        Assert.True(m.m_ForeTrigger.raycastTarget);
        Assert.Equal(1f, m.m_DoorOpenImage.color.a);
        Host.Run(0.5f);
        Assert.False(Chat.gameObject.activeSelf);
        Assert.True(m.m_RealBg.raycastTarget);
        Host.Run(1f);
        Assert.False(m.m_RealBg.raycastTarget);
        Assert.True(Chat.gameObject.activeSelf);
        EndChat();
        Assert.True(Saved("WatchChat5"));
        Host.Frames(3);
        Assert.False(Chat.gameObject.activeSelf);
        GameDataManager.Instance.SaveOperationData("GetM3InkStick");
        Host.Frames(2);
        EndChat();
        Assert.True(Saved("WatchChat7"));
        NoFaults();
    }

    [Fact]
    public void Job30_Mission2_NewGameIntroThenChat2LeadsToMission1()
    {
        var m = Open<Mission2>(MissionName.Mission2, x => Prefab<Mission1>(MissionName.Mission1));
        Assert.Equal("bgm_stardream", Bgm);
        Assert.True(Common.m_TitleText.enabled);
        Host.Run(5f);
        Assert.False(Common.m_TitleText.enabled);
        Assert.Equal("Ch1_en", Common.m_TitleImage.sprite.name);
        Assert.False(Saved("WatchCh1"));
        Host.Run(3f);
        Assert.True(Saved("WatchCh1"));
        Assert.Equal(1, GameDataManager.Instance.GetMissionData("ScriptChapter"));
        Assert.True(m.m_MemoryBg.activeSelf);
        EndChat();
        Assert.True(Saved("WatchChat2"));
        Assert.Equal((int)MissionName.Mission1, GameDataManager.Instance.GetMissionData("LastScene"));
        Assert.IsType<Mission1>(MissionManager.Instance.m_MissionNow);
        NoFaults();
    }

    [Fact]
    public void Job40_Mission12_EndingWalksThroughTheMemoriesToEnding1()
    {
        var m = Open<Mission12>(MissionName.Mission12, x =>
        {
            var m3 = Prefab<Mission3>(MissionName.Mission3);
            m3.m_Chicken.m_MaxPos = new Vector2(100, 100);
            Layout.Child<PlayFrameBySprites>(m3.m_Chicken.transform);
            Layout.Child<PlayFrameBySprites>(m3.m_Chicken.transform);
            Prefab<Mission1>(MissionName.Mission1);
            Prefab<Mission2>(MissionName.Mission2);
            Prefab<Mission4>(MissionName.Mission4);
            Prefab<Mission5>(MissionName.Mission5);
            Prefab<Mission11>(MissionName.Mission11);
            Prefab<Mission14>(MissionName.Mission14);
            GameDataManager.Instance.ChapterIndex = 4;
            SaveGuides();
        }, "WatchCh1", "WatchChat2", "WatchChat6", "WatchChat7", "DrawM2Paint", "WatchChat9", "WatchChat17", "WatchChat19", "WatchChat20",
            "WatchChat3", "WatchChat4", "WatchChat45", "DrawM1Paint", "WatchChat5", "WatchChat18",
            "GetM5ChatBook", "WatchChat21", "WatchChat22", "WatchChat23", "WatchChat26", "GetM11Map", "WatchChat24", "WatchChat46");
        Assert.Equal("Ch6_en", Common.m_TitleImage.sprite.name);
        Assert.Equal(1, Get(GameDataManager.Instance, "m_EndIndex"));
        Host.Run(3.2f);
        foreach (var next in new[] { typeof(Mission2), typeof(Mission4), typeof(Mission3), typeof(Mission1), typeof(Mission5), typeof(Mission11), typeof(Mission2), typeof(Mission12) })
        {
            Assert.True(Chat.gameObject.activeSelf, Now.GetType().Name);
            EndChat();
            Assert.IsType(next, Now);
        }
        Assert.Equal(0f, Common.m_TitleImage.color.a);
        EndChat();
        EndChat();
        Assert.IsType<Mission12>(Now);
        Host.Run(1.2f);
        Assert.IsType<Mission14>(Now);
        Assert.True(GameDataManager.Instance.GetPurchaseInfo("UnlockEnd1"));
        NoFaults();
    }
}
