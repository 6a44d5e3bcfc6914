using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Starts the game with the window layouts these tests read, and registers missions.</summary>
static class Play
{
    public static GameManager Start(bool keepSave = false)
    {
        var gm = Game.Start(keepSave);
        Prefab<Window_Common>().m_ClickEffectTrans.gameObject.AddComponent<Image>();
        var tips = Prefab<Window_Tips>();
        tips.m_PriceTexts = tips.m_PriceTexts.Take(5).ToArray();
        tips.m_BuyNumTexts = tips.m_BuyNumTexts.Take(5).ToArray();
        tips.m_DiscountPurchase.SetActive(false);
        tips.m_TipImage.gameObject.AddComponent<AspectRatioFitter>();
        tips.m_TipItemPrefab = Layout.Prefab<TipItem>().gameObject;
        return gm;
    }

    public static T Prefab<T>() where T : Component
    {
        return Host.FindPrefab("prefabs", typeof(T).Name).GetComponent<T>();
    }

    /// <summary>The mission's prefab with one chapter, no operations and no locks.</summary>
    public static T Mission<T>() where T : MissionBase
    {
        var m = Layout.Prefab<T>(typeof(T).Name);
        m.m_OperationDatas = new[] { new ChapterOperationDatas { m_ChapterOperationDatas = new OperationBase[0] } };
        m.m_ChapterLocks = new[] { new ChapterLocks { m_Locks = new ChapterLock[0] } };
        return m;
    }

    /// <summary>Starts the game in Mission4, a scene whose opening starts no chat.</summary>
    public static MissionBase InMission(bool keepSave = false)
    {
        var gm = Start(keepSave);
        Mission<Mission4>();
        gm.StartMission(MissionName.Mission4);
        return MissionManager.Instance.m_MissionNow;
    }

    /// <summary>Taps the dialog's yes button and waits until its scroll has rolled up.</summary>
    public static void Yes()
    {
        Game.Window<Window_CW>(WindowName.Window_CW).Btn_CWYes();
        Host.Run(0.3f);
    }

    public static string Text(string id)
    {
        return LanguageManager.Instance.GetText(id);
    }

    /// <summary>A field the game keeps internal, such as GameDataManager.m_IsEndTime.</summary>
    public static FieldInfo Internal<T>(string name)
    {
        return typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
    }

    /// <summary>Exceptions the game logged, less the preload of the prefabs a test did not register.</summary>
    public static string[] Exceptions()
    {
        return Host.Log.Where(l => l.type == LogType.Exception && !l.message.Contains("Manager.<Init>")).Select(l => l.message).ToArray();
    }
}

public class WindowTests
{
    [Fact]
    public void Job25_Panels_DarkFadeOpensAndClosesAtTheBlackPoint()
    {
        var gm = Play.Start();
        var m = Play.Mission<Mission4>();
        m.m_Panels[0].m_IsDrakOpenClose = new[] { true, true };
        m.m_Panels[0].gameObject.SetActive(false);
        gm.StartMission(MissionName.Mission4);
        Host.Run(2.1f);
        var panel = MissionManager.Instance.m_MissionNow.m_Panels[0];
        var load = UIRoot.Instance.m_LoadImage;
        panel.Btn_Open();
        Host.Run(0.4f);
        Assert.False(panel.gameObject.activeSelf);
        Assert.True(load.raycastTarget);
        Assert.InRange(load.color.a, 0.7f, 0.9f);
        Host.Run(0.15f);
        Assert.True(panel.gameObject.activeSelf);
        Assert.False(load.raycastTarget);
        Host.Run(2f);
        Assert.Equal(0f, load.color.a, 3);
        panel.m_IsOver = true;
        Host.Run(0.4f);
        Assert.True(panel.gameObject.activeSelf);
        Host.Run(0.15f);
        Assert.False(panel.gameObject.activeSelf);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Panels_OnePopAtATimeAndAQuickCloseRunsThePendingOpenFirst()
    {
        var gm = Play.Start();
        var m = Play.Mission<Mission4>();
        m.m_Panels[0].m_IsDrakOpenClose = new[] { true, true };
        m.m_Pops[1].m_ShowFg = false;
        foreach (var go in m.m_Pops.Select(p => p.gameObject).Concat(new[] { m.m_Panels[0].gameObject })) go.SetActive(false);
        gm.StartMission(MissionName.Mission4);
        var mission = MissionManager.Instance.m_MissionNow;
        var pops = mission.m_Pops;
        pops[0].Btn_Open();
        Assert.True(UIRoot.Instance.m_PopsGo.activeSelf);
        Assert.True(pops[0].gameObject.activeSelf);
        Assert.True(UIRoot.Instance.m_PopFgImage.enabled);
        pops[1].Btn_Open();
        Assert.False(pops[0].gameObject.activeSelf);
        Assert.False(UIRoot.Instance.m_PopFgImage.enabled);
        UIRoot.Instance.Btn_PopClose();
        Assert.False(pops[1].gameObject.activeSelf);
        Assert.False(UIRoot.Instance.m_PopsGo.activeSelf);
        pops[0].m_IsOver = true;
        pops[0].Btn_Open();
        pops[0].m_IsOver = true;
        Assert.False(UIRoot.Instance.m_PopsGo.activeSelf);

        var panel = mission.m_Panels[0];
        panel.m_IsOver = true;
        panel.Btn_Open();
        Host.Run(0.2f);
        UIRoot.Instance.Btn_PanelClose();
        Assert.True(panel.gameObject.activeSelf);
        Host.Run(0.4f);
        Assert.True(panel.gameObject.activeSelf);
        Host.Run(0.15f);
        Assert.False(panel.gameObject.activeSelf);
        Assert.Empty(UIRoot.Instance.m_PanelCloseStacks);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job16_Common_HudShowsGoldRoomFloatingTextAndTitleCard()
    {
        var gm = Play.Start();
        Play.Mission<Mission4>();
        GameDataManager.Instance.ChapterIndex = 4;
        gm.StartMission(MissionName.Mission4);
        var common = Game.Window<Window_Common>(WindowName.Window_Common);
        Assert.Equal("5", common.m_GoldText.text);
        Assert.Equal(Play.Text("204"), common.m_MissionNameText.text);
        Assert.Equal(1f, common.m_MissionNameText.color.a);
        Assert.True(common.m_MapTrigger.raycastTarget);

        common.ShowFloatingText("105");
        Assert.True(common.m_FloatingGo.activeSelf);
        Assert.Equal(Play.Text("105"), common.m_FloatingText.text);
        Host.Run(2.1f);
        Assert.False(common.m_FloatingGo.activeSelf);

        bool typed = false;
        common.ShowBlackScreen("2044", () => typed = true);
        Assert.True(common.m_ScreenImage.raycastTarget);
        Assert.Equal(1f, common.m_ScreenImage.color.a);
        Host.Run(Play.Text("2044").Length * 0.1f + 0.1f);
        Assert.True(typed);
        Assert.Equal(Play.Text("2044"), common.m_TitleText.text);
        common.HideBlackScreen();
        Host.Run(1.05f);
        Assert.Equal(0f, common.m_ScreenImage.color.a, 3);
        Assert.False(common.m_ScreenImage.raycastTarget);

        Input.mousePosition = new Vector3(100, 100, 0);
        Input.ButtonsDown.Add(0);
        Host.Step();
        Input.ButtonsDown.Clear();
        Host.Run(0.5f);
        Assert.Equal(Camera.main.ScreenToWorldPoint(Input.mousePosition), common.m_ClickEffectTrans.position);
        Assert.Equal(Vector3.one, common.m_ClickEffectTrans.localScale);

        common.Btn_ShowTip();
        Assert.True(Game.Window<Window_Tips>(WindowName.Window_Tips).gameObject.activeSelf);
        common.Btn_OpenMap();
        Assert.Null(Game.Window<Window_Map>(WindowName.Window_Map));
        common.Btn_ShowTip();
        Assert.False(Game.Window<Window_Tips>(WindowName.Window_Tips).gameObject.activeSelf);
        common.Btn_OpenMap();
        Assert.True(Game.Window<Window_Map>(WindowName.Window_Map).gameObject.activeSelf);
        common.Btn_OpenMap();
        Assert.False(Game.Window<Window_Map>(WindowName.Window_Map).gameObject.activeSelf);
        common.Btn_ShowCloseConfirm();
        Assert.True(Game.Window<Window_Setting>(WindowName.Window_Setting).m_SetttingGo.activeSelf);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Common_EndTimeLocksTheButtonsAndANewFloatingTextRestartsItsTimer()
    {
        Play.InMission();
        var common = Game.Window<Window_Common>(WindowName.Window_Common);
        Assert.Equal(0f, common.m_MissionNameText.color.a);
        Assert.False(common.m_MapTrigger.raycastTarget);
        common.ShowFloatingText("105");
        Host.Run(1.5f);
        common.ShowFloatingText("106");
        Host.Run(1.5f);
        Assert.True(common.m_FloatingGo.activeSelf);
        Assert.Equal(Play.Text("106"), common.m_FloatingText.text);
        Host.Run(0.6f);
        Assert.False(common.m_FloatingGo.activeSelf);

        Play.Internal<GameDataManager>("m_IsEndTime").SetValue(GameDataManager.Instance, true);
        common.Btn_ShowTip();
        common.Btn_OpenMap();
        common.Btn_ShowCloseConfirm();
        Assert.Null(Game.Window<Window_Tips>(WindowName.Window_Tips));
        Assert.Null(Game.Window<Window_Map>(WindowName.Window_Map));
        Assert.Null(Game.Window<Window_Setting>(WindowName.Window_Setting));
    }

    static ItemInfo Info(string name)
    {
        GameDataManager.Instance.GetItemInfo(name, out var info);
        return info;
    }

    /// <summary>The M1Box pop-up (a dial lock holding a paper), with a gold skip on it costing 3.</summary>
    static SkipItem BoxWithSkip()
    {
        var box = Layout.Prefab<M1Box>("M1Box");
        box.m_OpreationName = "OpenM1Box";
        var paper = Layout.Child<ItemData>(box.transform);
        paper.m_OperationName = "GetM1XuanPaper";
        paper.m_ItemName = "M1XuanPaper";
        box.m_ItemDatas = new[] { paper };
        box.m_Triggers = new Image[0];
        var skip = Layout.Child<SkipItem>(box.transform);
        skip.m_Lock = box;
        skip.m_Consume = 3;
        return skip;
    }

    [Fact]
    public void Job17_Bag_GetSelectUseViewAndOpenABagPop()
    {
        Play.InMission();
        BoxWithSkip();
        var bag = Game.Window<Window_Bag>(WindowName.Window_Bag);
        var abacus = bag.GetItem(Info("M1Abacus"));
        bag.GetItem(Info("M8StringTip"));
        bag.GetItem(Info("M1Box"));
        Assert.Equal(new[] { "M1Abacus", "M8StringTip", "M1Box" }, GameDataManager.Instance.m_BagData);
        Host.Run(0.6f);
        Assert.True(abacus.m_Icon.enabled);

        abacus.Btn_ItemClick();
        Assert.True(bag.IsSelect("M1Abacus"));
        Assert.Equal(1.25f, abacus.m_IconTrans.localScale.x);
        Assert.Equal(Play.Text("M1Abacus"), Game.Window<Window_Common>(WindowName.Window_Common).m_FloatingText.text);
        bag.UseItem();
        Assert.False(bag.GetItem("M1Abacus", out _));
        Assert.Equal(new[] { "M8StringTip", "M1Box" }, GameDataManager.Instance.m_BagData);

        bag.GetItem("M8StringTip", out var tip);
        tip.Btn_ItemClick();
        Assert.True(bag.m_BigGo.activeSelf);
        Assert.Equal("M8StringTipBig", bag.m_BigIcon.sprite.name);
        tip.Btn_ItemClick();
        Assert.False(bag.m_BigGo.activeSelf);

        bag.GetItem("M1Box", out var box);
        box.Btn_ItemClick();
        var pop = UIRoot.Instance.m_PopPanel.GetComponentInChildren<M1Box>();
        Assert.True(pop.gameObject.activeSelf);
        Assert.True(UIRoot.Instance.m_PopsGo.activeSelf);
        box.Btn_ItemClick();
        Assert.False(pop.gameObject.activeSelf);

        bag.DeleteItem("M8StringTip");
        Assert.Equal(new[] { "M1Box" }, GameDataManager.Instance.m_BagData);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Bag_CombineNeedsTheRecipesPartnerAndSplitGivesItsPart()
    {
        Play.Start();
        var items = Game.Window<Window_Bag>(WindowName.Window_Bag);
        var prefab = Play.Prefab<Window_Bag>();
        prefab.m_CombiInfos = new[] { new CSInfo { m_Part1Name = "M6Key", m_Part2Name = "M6Key2", m_CombiName = "M6Gear" } };
        prefab.m_SplitInfos = new[] { new CSInfo { m_Part1Name = "M6Gear", m_CombiName = "M6Bow" } };
        foreach (var name in new[] { "M6Key", "M6Key2", "M6Bow" }) GameDataManager.Instance.m_BagItemDic[name][2] = "3";
        GameDataManager.Instance.m_BagItemDic["M6Gear"] = new[] { "M6Gear", "M6Gear", "4", "M6GearBig" };
        foreach (var name in new[] { "M6Key", "M6Key2", "M6Bow" }) GameDataManager.Instance.m_BagItemDic[name][3] = name + "Big";
        Play.Mission<Mission4>();
        GameManager.Instance.StartMission(MissionName.Mission4);
        var bag = Game.Window<Window_Bag>(WindowName.Window_Bag);
        var key = bag.GetItem(Info("M6Key"));
        var bow = bag.GetItem(Info("M6Bow"));
        var key2 = bag.GetItem(Info("M6Key2"));
        Host.Run(0.6f);

        key.Btn_ItemClick();
        bow.Btn_ItemClick();
        Assert.Equal("M6BowBig", bag.m_BigIcon.sprite.name);
        bag.Btn_BigIconClick();
        Assert.Equal(new[] { "M6Key", "M6Bow", "M6Key2" }, GameDataManager.Instance.m_BagData);

        key.Btn_ItemClick();
        key2.Btn_ItemClick();
        Assert.Equal("M6KeyBig", bag.m_BigIcon.sprite.name);
        bag.Btn_BigIconClick();
        Assert.Equal(new[] { "M6Bow", "M6Gear" }, GameDataManager.Instance.m_BagData);
        Assert.False(bag.m_BigGo.activeSelf);
        Host.Run(0.6f);

        bag.GetItem("M6Gear", out var gear);
        gear.Btn_ItemClick();
        bag.Btn_BigIconClick();
        Assert.Equal(new[] { "M6Bow", "M6Bow" }, GameDataManager.Instance.m_BagData);
        Assert.Empty(Play.Exceptions());
    }
}
