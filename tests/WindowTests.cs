/*
 * Drives the game's UI windows through scripted clicks and simulated time, then asserts the
 * visible state and the saved data each step leaves. Each test starts through Play.Start or
 * Play.InMission, which start the game, edit the tips window prefab and enter a mission. Prefab
 * edits, such as panel fade flags, bag recipes or helper children, are made before StartMission
 * runs. Host.Run, Host.Step and Host.Frames advance time, so tweens and delayed callbacks can be
 * checked at chosen moments. Most tests end by asserting that Play.Exceptions is empty, so an
 * exception collected during the run fails the test even when every other check passes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Starts the game with the window layouts these tests read, and registers missions.</summary>
static partial class Play
{
    /// <summary>
    /// Starts through Game.Start, then edits the Window_Tips prefab. The price and buy-count text
    /// arrays keep at most their first five entries, the tip image gets an AspectRatioFitter, and
    /// tip rows are built from a TipItem made by Layout.
    /// </summary>
    public static GameManager Start(bool keepSave = false)
    {
        var gm = Game.Start(keepSave);
        var tips = Prefab<Window_Tips>();
        // Take(5) leaves a shorter array as it is, so a prefab with fewer than five texts passes
        // through unchanged.
        tips.m_PriceTexts = tips.m_PriceTexts.Take(5).ToArray();
        tips.m_BuyNumTexts = tips.m_BuyNumTexts.Take(5).ToArray();
        tips.m_TipImage.gameObject.AddComponent<AspectRatioFitter>();
        tips.m_TipItemPrefab = Layout.Prefab<TipItem>().gameObject;
        return gm;
    }

    /// <summary>
    /// Finds the prefab named after T in the "prefabs" group and returns its T component. This is
    /// the prefab's component, not an opened window's, so tests use it to change what later windows
    /// are built from.
    /// </summary>
    public static T Prefab<T>() where T : Component
    {
        return Host.FindPrefab("prefabs", typeof(T).Name).GetComponent<T>();
    }

    /// <summary>Starts the game in Mission4, a scene whose opening starts no chat.</summary>
    public static MissionBase InMission(bool keepSave = false)
    {
        var gm = Start(keepSave);
        Game.Mission<Mission4>();
        gm.StartMission(MissionName.Mission4);
        // Returns the mission MissionManager now holds, which is the started scene rather than the
        // prefab registered with Game.
        return MissionManager.Instance.m_MissionNow;
    }

    public static string Text(string id)
    {
        // Looks the id up in the current language, so expected strings follow a language switch,
        // as in the settings test.
        return LanguageManager.Instance.GetText(id);
    }
}

public class WindowTests
{
    [Fact]
    public void Job25_Panels_DarkFadeOpensAndClosesAtTheBlackPoint()
    {
        var gm = Play.Start();
        var m = Game.Mission<Mission4>();
        // Setting both entries on the prefab before StartMission makes the scene's first panel
        // open and close through the load image fade that is checked below.
        m.m_Panels[0].m_IsDrakOpenClose = new[] { true, true };
        gm.StartMission(MissionName.Mission4);
        // Lets 2.1 s of the mission's start pass before the panel is pressed.
        Host.Run(2.1f);
        var panel = MissionManager.Instance.m_MissionNow.m_Panels[0];
        var load = UIRoot.Instance.m_LoadImage;
        panel.Btn_Open();
        // At 0.4 s the screen is still darkening: the panel is not shown yet, the load image
        // blocks clicks, and its alpha sits between 0.7 and 0.9.
        Host.Run(0.4f);
        Assert.False(panel.gameObject.activeSelf);
        Assert.True(load.raycastTarget);
        Assert.InRange(load.color.a, 0.7f, 0.9f);
        // By 0.55 s the black point has passed: the panel is shown and clicks go through again.
        // The switch therefore lies between 0.4 s and 0.55 s after the press.
        Host.Run(0.15f);
        Assert.True(panel.gameObject.activeSelf);
        Assert.False(load.raycastTarget);
        // At 1.05 s after the press the fade back is done, and alpha is 0 to three decimals.
        Host.Run(0.5f);
        Assert.Equal(0f, load.color.a, 3);
        // Marking the panel over makes it close itself through the same fade. It is still visible
        // at 0.4 s and hidden at 0.55 s.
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
        var m = Game.Mission<Mission4>();
        m.m_Panels[0].m_IsDrakOpenClose = new[] { true, true };
        // Pop 1 is set not to show the foreground image, so opening it after pop 0 also checks
        // that the image is turned off again.
        m.m_Pops[1].m_ShowFg = false;
        gm.StartMission(MissionName.Mission4);
        var mission = MissionManager.Instance.m_MissionNow;
        var pops = mission.m_Pops;
        pops[0].Btn_Open();
        Assert.True(UIRoot.Instance.m_PopsGo.activeSelf);
        Assert.True(pops[0].gameObject.activeSelf);
        Assert.True(UIRoot.Instance.m_PopFgImage.enabled);
        // Opening a second pop hides the first, so only one pop is shown at a time.
        pops[1].Btn_Open();
        Assert.False(pops[0].gameObject.activeSelf);
        Assert.False(UIRoot.Instance.m_PopFgImage.enabled);
        // Closing hides both the pop and the shared pops container.
        UIRoot.Instance.Btn_PopClose();
        Assert.False(pops[1].gameObject.activeSelf);
        Assert.False(UIRoot.Instance.m_PopsGo.activeSelf);
        // A pop marked over does not open, and the container stays hidden after Btn_Open.
        pops[0].m_IsOver = true;
        pops[0].Btn_Open();
        pops[0].m_IsOver = true;
        Assert.False(UIRoot.Instance.m_PopsGo.activeSelf);

        var panel = mission.m_Panels[0];
        panel.m_IsOver = true;
        // Close is pressed 0.2 s after the open, before the 0.4 to 0.55 s black point found in the
        // fade test. The panel is active right away, so the pending open completes first. The
        // close then fades it out on the same schedule, and it is hidden between 0.6 s and 0.75 s
        // after the close.
        panel.Btn_Open();
        Host.Run(0.2f);
        UIRoot.Instance.Btn_PanelClose();
        Assert.True(panel.gameObject.activeSelf);
        Host.Run(0.4f);
        Assert.True(panel.gameObject.activeSelf);
        Host.Run(0.15f);
        Assert.False(panel.gameObject.activeSelf);
        // Once the close has run, no entry is left on the panel close stack.
        Assert.Empty(UIRoot.Instance.m_PanelCloseStacks);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job16_Common_HudShowsGoldRoomFloatingTextAndTitleCard()
    {
        var gm = Play.Start();
        Game.Mission<Mission4>();
        // With ChapterIndex 4 set before the mission starts, the title card shows text 204 fully
        // opaque and the map trigger takes clicks. The next test shows both are off when
        // ChapterIndex is not set.
        GameDataManager.Instance.ChapterIndex = 4;
        gm.StartMission(MissionName.Mission4);
        var common = Game.Window<Window_Common>(WindowName.Window_Common);
        // "5" is the gold a new game holds; the tips test spends exactly this on a cost-5 hint and
        // reaches 0.
        Assert.Equal("5", common.m_GoldText.text);
        Assert.Equal(Play.Text("204"), common.m_MissionNameText.text);
        Assert.Equal(1f, common.m_MissionNameText.color.a);
        Assert.True(common.m_MapTrigger.raycastTarget);

        common.ShowFloatingText("105");
        Assert.True(common.m_FloatingGo.activeSelf);
        Assert.Equal(Play.Text("105"), common.m_FloatingText.text);
        // The floating text hides itself within 2.1 s.
        Host.Run(2.1f);
        Assert.False(common.m_FloatingGo.activeSelf);

        bool typed = false;
        common.ShowBlackScreen("2044", () => typed = true);
        Assert.True(common.m_ScreenImage.raycastTarget);
        Assert.Equal(1f, common.m_ScreenImage.color.a);
        // Waits 0.1 s per character of the title plus 0.1 s. For a 20-character title that is 2.1
        // s, after which the whole title is typed and the callback has run.
        Host.Run(Play.Text("2044").Length * 0.1f + 0.1f);
        Assert.True(typed);
        Assert.Equal(Play.Text("2044"), common.m_TitleText.text);
        // Hiding fades both the black screen and the title to 0 within 1.05 s and lets clicks
        // through again.
        common.HideBlackScreen();
        Host.Run(1.05f);
        Assert.Equal(0f, common.m_ScreenImage.color.a, 3);
        Assert.Equal(0f, common.m_TitleText.color.a, 3);
        Assert.False(common.m_ScreenImage.raycastTarget);

        // A left-button press on one step moves the click effect to the world point under the
        // mouse, and after 0.5 s its scale is one.
        Input.mousePosition = new Vector3(100, 100, 0);
        Input.ButtonsDown.Add(0);
        Host.Step();
        Input.ButtonsDown.Clear();
        Host.Run(0.5f);
        Assert.Equal(Camera.main.ScreenToWorldPoint(Input.mousePosition), common.m_ClickEffectTrans.position);
        Assert.Equal(Vector3.one, common.m_ClickEffectTrans.localScale);

        // While tips are open the map button does nothing. Once tips are closed, it toggles the
        // map open and shut.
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
        // The close-confirm button opens the settings window's panel.
        common.Btn_ShowCloseConfirm();
        Assert.True(Game.Window<Window_Setting>(WindowName.Window_Setting).m_SetttingGo.activeSelf);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Common_EndTimeLocksTheButtonsAndANewFloatingTextRestartsItsTimer()
    {
        Play.InMission();
        var common = Game.Window<Window_Common>(WindowName.Window_Common);
        // Without ChapterIndex set, the title card stays transparent and the map trigger ignores
        // clicks.
        Assert.Equal(0f, common.m_MissionNameText.color.a);
        Assert.False(common.m_MapTrigger.raycastTarget);
        // The second text comes 1.5 s after the first, so at 3 s the first would have expired.
        // Text 106 is still up at that point and hides by 2.1 s after it was shown, so each call
        // restarts the timer.
        common.ShowFloatingText("105");
        Host.Run(1.5f);
        common.ShowFloatingText("106");
        Host.Run(1.5f);
        Assert.True(common.m_FloatingGo.activeSelf);
        Assert.Equal(Play.Text("106"), common.m_FloatingText.text);
        Host.Run(0.6f);
        Assert.False(common.m_FloatingGo.activeSelf);

        // After going to Mission12, the tip, map and close-confirm buttons open none of their
        // windows.
        Game.Mission<Mission12>();
        GameManager.Instance.GoTo(MissionName.Mission12);
        common.Btn_ShowTip();
        common.Btn_OpenMap();
        common.Btn_ShowCloseConfirm();
        Assert.Null(Game.Window<Window_Tips>(WindowName.Window_Tips));
        Assert.Null(Game.Window<Window_Map>(WindowName.Window_Map));
        Assert.Null(Game.Window<Window_Setting>(WindowName.Window_Setting));
    }

    /// <summary>
    /// Reads an item's info by name for the bag calls; the lookup's success flag is not checked.
    /// </summary>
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
        box.m_SkipGo = skip.gameObject;
        // The back link lets the skip open this box once it is paid for.
        skip.m_Lock = box;
        // A cost of 3 against the starting 5 gold leaves 2 after a skip, and holding 2 is one
        // short, as the two skip tests use.
        skip.m_Consume = 3;
        return skip;
    }

    [Fact]
    public void Job17_Bag_GetSelectUseViewAndOpenABagPop()
    {
        Play.InMission();
        // Builds the M1Box pop so the M1Box bag item can open it later in the test.
        BoxWithSkip();
        var bag = Game.Window<Window_Bag>(WindowName.Window_Bag);
        var abacus = bag.GetItem(Info("M1Abacus"));
        bag.GetItem(Info("M8StringTip"));
        bag.GetItem(Info("M1Box"));
        // m_BagData keeps items in the order they were got.
        Assert.Equal(new[] { "M1Abacus", "M8StringTip", "M1Box" }, GameDataManager.Instance.m_BagData);
        // Icons show after a delay; by 0.6 s the first item's icon is enabled.
        Host.Run(0.6f);
        Assert.True(abacus.m_Icon.enabled);

        // A click selects the item, scales its icon to 1.25 and floats the item's name text
        // through the HUD.
        abacus.Btn_ItemClick();
        Assert.True(bag.IsSelect("M1Abacus"));
        Assert.Equal(1.25f, abacus.m_IconTrans.localScale.x);
        Assert.Equal(Play.Text("M1Abacus"), Game.Window<Window_Common>(WindowName.Window_Common).m_FloatingText.text);
        // UseItem consumes the selected item, removing it from the window and from the saved bag
        // list.
        bag.UseItem();
        Assert.False(bag.GetItem("M1Abacus", out _));
        Assert.Equal(new[] { "M8StringTip", "M1Box" }, GameDataManager.Instance.m_BagData);

        bag.GetItem("M8StringTip", out var tip);
        // For this item a click opens the big view with its "Big" sprite, and a second click
        // closes it.
        tip.Btn_ItemClick();
        Assert.True(bag.m_BigGo.activeSelf);
        Assert.Equal("M8StringTipBig", bag.m_BigIcon.sprite.name);
        tip.Btn_ItemClick();
        Assert.False(bag.m_BigGo.activeSelf);

        bag.GetItem("M1Box", out var box);
        // The M1Box item opens its pop inside the pop panel and shows the pops container; a second
        // click closes it.
        box.Btn_ItemClick();
        var pop = UIRoot.Instance.m_PopPanel.GetComponentInChildren<M1Box>();
        Assert.True(pop.gameObject.activeSelf);
        Assert.True(UIRoot.Instance.m_PopsGo.activeSelf);
        box.Btn_ItemClick();
        Assert.False(pop.gameObject.activeSelf);

        // DeleteItem removes by name without needing a selection.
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
        // One recipe, M6Key with M6Key2 giving M6Gear, and one split, M6Gear giving M6Bow, are set
        // on the prefab before the mission starts.
        prefab.m_CombiInfos = new[] { new CSInfo { m_Part1Name = "M6Key", m_Part2Name = "M6Key2", m_CombiName = "M6Gear" } };
        prefab.m_SplitInfos = new[] { new CSInfo { m_Part1Name = "M6Gear", m_CombiName = "M6Bow" } };
        // Index 2 of each bag entry is set to "3" and index 3 to the item's big sprite name.
        // M6Gear gets a whole new entry in the same four-field shape.
        foreach (var name in new[] { "M6Key", "M6Key2", "M6Bow" }) GameDataManager.Instance.m_BagItemDic[name][2] = "3";
        GameDataManager.Instance.m_BagItemDic["M6Gear"] = new[] { "M6Gear", "M6Gear", "4", "M6GearBig" };
        foreach (var name in new[] { "M6Key", "M6Key2", "M6Bow" }) GameDataManager.Instance.m_BagItemDic[name][3] = name + "Big";
        Game.Mission<Mission4>();
        GameManager.Instance.StartMission(MissionName.Mission4);
        var bag = Game.Window<Window_Bag>(WindowName.Window_Bag);
        var key = bag.GetItem(Info("M6Key"));
        var bow = bag.GetItem(Info("M6Bow"));
        var key2 = bag.GetItem(Info("M6Key2"));
        Host.Run(0.6f);

        // Key then Bow is not a recipe: the second pick shows Bow's big icon, and clicking it
        // leaves the bag as it was.
        key.Btn_ItemClick();
        bow.Btn_ItemClick();
        Assert.Equal("M6BowBig", bag.m_BigIcon.sprite.name);
        bag.Btn_BigIconClick();
        Assert.Equal(new[] { "M6Key", "M6Bow", "M6Key2" }, GameDataManager.Instance.m_BagData);

        // Key then Key2 matches the recipe. The big view shows the key, and clicking it removes
        // both parts, appends M6Gear and closes the view, leaving M6Bow and M6Gear.
        key.Btn_ItemClick();
        key2.Btn_ItemClick();
        Assert.Equal("M6KeyBig", bag.m_BigIcon.sprite.name);
        bag.Btn_BigIconClick();
        Assert.Equal(new[] { "M6Bow", "M6Gear" }, GameDataManager.Instance.m_BagData);
        Assert.False(bag.m_BigGo.activeSelf);
        Host.Run(0.6f);

        bag.GetItem("M6Gear", out var gear);
        // Splitting M6Gear replaces it with M6Bow, so the bag holds two bows.
        gear.Btn_ItemClick();
        bag.Btn_BigIconClick();
        Assert.Equal(new[] { "M6Bow", "M6Bow" }, GameDataManager.Instance.m_BagData);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job18_Chat_TypesTheLineThenCloseRunsTheCallbackAndSaves()
    {
        Play.Start();
        Game.Mission<Mission4>();
        GameManager.Instance.StartMission(MissionName.Mission4);
        var chat = Game.Window<Window_Chat>(WindowName.Window_Chat);
        bool finished = false;
        // StartChat returns true when the chat opens.
        Assert.True(chat.StartChat("3"));
        chat.SetFinishCallBack(() => finished = true);
        Assert.True(chat.gameObject.activeSelf);
        // Two frames in, the speaker name and portrait are set, but the line is still typing.
        Host.Frames(2);
        Assert.Equal(Play.Text("XXYNormal"), chat.m_ChNameText.text);
        Assert.True(chat.m_ChGo[0].activeSelf);
        Assert.NotEqual(Play.Text("Chat3_1"), chat.m_ContentText.text);
        // The first click finishes the typing; the second closes the window, runs the finish
        // callback and saves WatchChat3.
        chat.Btn_ContentClick();
        Assert.Equal(Play.Text("Chat3_1"), chat.m_ContentText.text);
        Assert.True(chat.gameObject.activeSelf);
        chat.Btn_ContentClick();
        Assert.False(chat.gameObject.activeSelf);
        Assert.True(finished);
        Assert.True(GameDataManager.Instance.GetOpreationData("WatchChat3"));

        // A finish callback that starts the next chat: the finished one is saved, the next not yet.
        Assert.True(chat.StartChat("4"));
        chat.SetFinishCallBack(() => chat.StartChat("5"));
        Host.Frames(2);
        chat.Btn_ContentClick();
        chat.Btn_ContentClick();
        Assert.True(chat.gameObject.activeSelf);
        Assert.True(GameDataManager.Instance.GetOpreationData("WatchChat4"));
        Assert.False(GameDataManager.Instance.GetOpreationData("WatchChat5"));
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Chat_AWatchedOrUnknownChatDoesNotOpenAndAnUnsavedOneCanReplay()
    {
        Play.InMission();
        var chat = Game.Window<Window_Chat>(WindowName.Window_Chat);
        GameDataManager.Instance.SaveOperationData("WatchChat3");
        // A chat whose watch flag is saved and an id with no chat both return false and leave the
        // window closed.
        Assert.False(chat.StartChat("3"));
        Assert.False(chat.StartChat("9999"));
        Assert.False(chat.gameObject.activeSelf);
        // Passing false plays chat 4 without saving its watch flag, so StartChat("4") succeeds
        // again afterwards.
        Assert.True(chat.StartChat("4", false));
        Host.Run(1f);
        chat.Btn_ContentClick();
        Assert.False(chat.gameObject.activeSelf);
        Assert.False(GameDataManager.Instance.GetOpreationData("WatchChat4"));
        Assert.True(chat.StartChat("4"));

        // The next chat's name plate grows from nothing: the last plate's tween is killed.
        Host.Frames(3);
        chat.Btn_ContentClick();
        chat.Btn_ContentClick();
        Assert.True(chat.StartChat("5"));
        Host.Frames(2);
        float first = chat.m_ChNameBgTrans.sizeDelta.x;
        Host.Run(0.3f);
        // A plate growing linearly from zero over 0.25 s is this wide after one frame step. If
        // FrameStep were 0.05 s, the first width would be a fifth of the final one, within 0.5
        // units.
        Assert.Equal(chat.m_ChNameBgTrans.sizeDelta.x * Host.FrameStep / 0.25f, first, 0.5);
    }

    [Fact]
    public void Job19_Tips_HintBoughtWithGoldOpensAndStaysBought()
    {
        Play.InMission();
        Game.Window<Window_Common>(WindowName.Window_Common).Btn_ShowTip();
        var tips = Game.Window<Window_Tips>(WindowName.Window_Tips);
        var items = tips.m_TipItemContent.GetComponentsInChildren<TipItem>();
        // The three hints cost 5, 10 and 15.
        Assert.Equal(new[] { "5", "10", "15" }, items.Select(i => i.m_ConsumeText.text));
        // Hint 0 costs 5 and the player holds 5, so a confirm dialog with the cost comes up. Yes
        // spends the gold down to 0, updates the HUD, saves Level0Tip0 as bought and shows the
        // hint image.
        tips.Btn_ItemClick(0);
        var cw = Game.Window<Window_CW>(WindowName.Window_CW);
        Assert.Equal(Play.Text("115").Replace("[consume]", "5"), cw.m_CWContent.text);
        Play.Yes();
        Assert.Equal(0, GameDataManager.Instance.GoldCount);
        Assert.Equal("0", Game.Window<Window_Common>(WindowName.Window_Common).m_GoldText.text);
        Assert.True(GameDataManager.Instance.GetPurchaseInfo("Level0Tip0"));
        Assert.True(tips.m_TipPanel.activeSelf);
        Assert.Equal("Level1Tip0", tips.m_TipImage.sprite.name);
        Assert.False(items[0].m_ConsumeText.enabled);
        // A bought hint opens directly on a later click, with no dialog.
        tips.Btn_CloseTip();
        tips.Btn_ItemClick(0);
        Assert.True(tips.m_TipPanel.activeSelf);
        Assert.False(cw.gameObject.activeSelf);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Tips_TooLittleGoldOffersGoldAndFreeGoldComesFromAnAdOrARating()
    {
        Play.InMission();
        // Equal server and discount times, with the discount flag saved, make the discount offer
        // show. The saved BuyAd hides the remove-ad offer.
        GameDataManager.Instance.ServerTime = 1000;
        GameDataManager.Instance.SaveDiscountTime = true;
        GameDataManager.Instance.DiscountTime = 1000;
        GameDataManager.Instance.SavePurchaseInfo("BuyAd");
        var tips = WindowManager.Instance.OpenWindow<Window_Tips>(WindowName.Window_Tips);
        Assert.False(tips.m_RemoveAdPurchase.activeSelf);
        Assert.True(tips.m_DiscountPurchase.activeSelf);
        Host.Step();
        // After one step the countdown reads under eight hours.
        Assert.StartsWith("07:59:", tips.m_TimeText.text);
        // Hint 1 costs 10 against 5 held, so the dialog offers gold instead. In both tests text
        // 129's [num] is the gold held: 5 here and 2 in the skip test. Yes opens the buy panel
        // without buying.
        tips.Btn_ItemClick(1);
        var cw = Game.Window<Window_CW>(WindowName.Window_CW);
        Assert.Equal(Play.Text("129").Replace("[num]", "5"), cw.m_CWContent.text);
        Play.Yes();
        Assert.False(GameDataManager.Instance.GetPurchaseInfo("Level0Tip1"));
        Assert.Equal(5, GameDataManager.Instance.GoldCount);
        Assert.True(tips.m_BuyPanel.activeSelf);

        tips.Btn_FreeGold();
        Assert.True(tips.m_AdSelectPanel.activeSelf);
        // Rating adds 3 gold, taking 5 to 8, opens the like link and closes the ad choice.
        tips.Btn_Apprise();
        Play.Yes();
        Assert.Equal(8, GameDataManager.Instance.GoldCount);
        Assert.Contains(AppConst.LikeUrl, Application.OpenedUrls);
        Assert.False(tips.m_AdSelectPanel.activeSelf);
        Play.Yes();
        // With no server time, the free-gold button shows the ad-reward dialog. Watching adds
        // AppConst.WatchAdReward and counts one ad.
        GameDataManager.Instance.ServerTime = null;
        tips.Btn_FreeGold();
        Assert.Equal(Play.Text("114").Replace("[num]", AppConst.WatchAdReward.ToString()), cw.m_CWContent.text);
        Play.Yes();
        Assert.Equal(8 + AppConst.WatchAdReward, GameDataManager.Instance.GoldCount);
        Assert.Equal(1, GameDataManager.Instance.WatchAdCount);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job20_Dialog_YesAndCancelRunTheirCallbacksOnceTheScrollRollsUp()
    {
        Play.InMission();
        var cw = WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW);
        int yes = 0;
        bool cancelled = false;
        // Cost 2 against 5 held: yes charges 2, leaving 3 on the HUD.
        cw.ShowSkipConfirm(2, () => yes++);
        Assert.Equal(Play.Text("128").Replace("[consume]", "2"), cw.m_CWContent.text);
        Assert.Equal(Play.Text("127"), cw.m_CWYesText.text);
        Assert.True(cw.m_CWYNGo.activeSelf);
        // The yes callback waits for the scroll to roll up. It has not run 0.1 s after the click
        // and has run by 0.3 s, when the window is also closed.
        Host.Run(0.3f);
        cw.Btn_CWYes();
        Host.Run(0.1f);
        Assert.Equal(0, yes);
        Host.Run(0.2f);
        Assert.Equal(1, yes);
        Assert.False(cw.gameObject.activeSelf);
        Assert.Equal("3", Game.Window<Window_Common>(WindowName.Window_Common).m_GoldText.text);

        // On cancel only the cancel callback runs and no gold is taken, so gold stays 3.
        WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowSkipFight(1, () => yes++, () => cancelled = true);
        Assert.Equal(Play.Text("137"), cw.m_CWNoText.text);
        Assert.False(cw.m_Mask.raycastTarget);
        Host.Run(0.3f);
        cw.Btn_CWCancel();
        Host.Run(0.3f);
        Assert.True(cancelled);
        Assert.Equal(1, yes);
        Assert.Equal(3, GameDataManager.Instance.GoldCount);

        // The unlock form shows only the OK button, with text 138 as the title and the given id as
        // the content.
        WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowUnLock("2071");
        Assert.True(cw.m_CWOkGo.activeSelf);
        Assert.False(cw.m_CWYNGo.activeSelf);
        Assert.Equal(Play.Text("138"), cw.m_CWTitleText.text);
        Assert.Equal(Play.Text("2071"), cw.m_CWContent.text);
        Play.Yes();
        Assert.False(cw.gameObject.activeSelf);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job21_Skip_PaysGoldAndOpensTheLock()
    {
        Play.InMission();
        BoxWithSkip();
        Game.Window<Window_Bag>(WindowName.Window_Bag).GetItem(Info("M1Box")).Btn_ItemClick();
        var box = UIRoot.Instance.m_PopPanel.GetComponentInChildren<M1Box>();
        var skip = box.GetComponentInChildren<SkipItem>();
        Assert.Equal("3", skip.m_GoldText.text);
        Assert.Equal(Play.Text("127"), skip.m_SkipText.text);
        // With 5 held and a cost of 3, confirming saves OpenM1Box, leaves 2 gold, hides the skip
        // and shows the open box.
        skip.Btn_Skip();
        Play.Yes();
        Assert.True(GameDataManager.Instance.GetOpreationData("OpenM1Box"));
        Assert.Equal(2, GameDataManager.Instance.GoldCount);
        Assert.False(skip.gameObject.activeSelf);
        Assert.True(box.m_OpenGo.activeSelf);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Skip_WithTooLittleGoldOffersGoldAndLeavesTheLockShut()
    {
        Play.InMission();
        BoxWithSkip();
        GameDataManager.Instance.GoldCount = 2;
        Game.Window<Window_Bag>(WindowName.Window_Bag).GetItem(Info("M1Box")).Btn_ItemClick();
        var skip = UIRoot.Instance.m_PopPanel.GetComponentInChildren<SkipItem>();
        skip.Btn_Skip();
        Assert.Equal(Play.Text("129").Replace("[num]", "2"), Game.Window<Window_CW>(WindowName.Window_CW).m_CWContent.text);
        // Yes leads to the tips buy panel. The box stays shut, the gold stays 2 and the skip stays
        // shown.
        Play.Yes();
        Assert.True(Game.Window<Window_Tips>(WindowName.Window_Tips).m_BuyPanel.activeSelf);
        Assert.False(GameDataManager.Instance.GetOpreationData("OpenM1Box"));
        Assert.Equal(2, GameDataManager.Instance.GoldCount);
        Assert.True(skip.gameObject.activeSelf);
    }

    [Fact]
    public void Job22_Map_HighlightsTheRoomAndExchangeGoesToThePairedScene()
    {
        var mission = Play.InMission();
        // Mission9 is registered so the exchange has a scene to go to.
        Game.Mission<Mission9>();
        Game.Window<Window_Common>(WindowName.Window_Common).Btn_OpenMap();
        var map = Game.Window<Window_Map>(WindowName.Window_Map);
        // In Mission4, room 4 has the highlight sprite and a white name, and room 3 has the plain
        // sprite.
        Assert.Same(map.m_NameSprites[1], map.m_NamesBg[4].sprite);
        Assert.Same(map.m_NameSprites[0], map.m_NamesBg[3].sprite);
        Assert.Equal(Color.white, map.m_Names[4].color);
        Assert.Equal(Play.Text("203"), map.m_Names[3].text);
        // Exchange fades through the load image. At 0.45 s the old mission is still current; by
        // 0.65 s Mission9 is, the map and old scene are hidden, and Mission9 is saved as the last
        // scene.
        map.Btn_Exchange();
        Assert.True(UIRoot.Instance.m_LoadImage.raycastTarget);
        Host.Run(0.45f);
        Assert.Same(mission, MissionManager.Instance.m_MissionNow);
        Host.Run(0.2f);
        Assert.IsType<Mission9>(MissionManager.Instance.m_MissionNow);
        Assert.False(map.gameObject.activeSelf);
        Assert.False(mission.gameObject.activeSelf);
        Assert.Equal((int)MissionName.Mission9, GameDataManager.Instance.GetMissionData(AppConst.LastSceneTag));
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Map_InTheRoomWithoutAPairTellsAChatInstead()
    {
        var gm = Play.Start();
        Game.Mission<Mission11>();
        gm.StartMission(MissionName.Mission11);
        var map = WindowManager.Instance.OpenWindow<Window_Map>(WindowName.Window_Map);
        // Mission11 highlights room 5.
        Assert.Same(map.m_NameSprites[1], map.m_NamesBg[5].sprite);
        // This room has no pair, so exchange stays in Mission11 and shows the Chat60_1 line
        // instead, leaving no fade blocking clicks.
        map.Btn_Exchange();
        Host.Run(1f);
        Assert.IsType<Mission11>(MissionManager.Instance.m_MissionNow);
        Assert.Equal(Play.Text("Chat60_1"), Game.Window<Window_Chat>(WindowName.Window_Chat).m_ContentText.text);
        Assert.False(UIRoot.Instance.m_LoadImage.raycastTarget);
    }

    [Fact]
    public void Job23_Settings_SoundLanguageLinksPurchaseAndBackToStart()
    {
        Play.InMission();
        var common = Game.Window<Window_Common>(WindowName.Window_Common);
        common.Btn_ShowCloseConfirm();
        var setting = Game.Window<Window_Setting>(WindowName.Window_Setting);
        Assert.Equal(Play.Text("133"), setting.m_TitleText.text);
        // Toggling sound saves the flag, swaps to the off sprite and stops the first AudioSource.
        Assert.Same(setting.m_SoundOnSprites[0], setting.m_SoundImage.sprite);
        setting.Btn_Sound();
        Assert.False(GameDataManager.Instance.IsOpenSound);
        Assert.Same(setting.m_SoundOffSprites[0], setting.m_SoundImage.sprite);
        Assert.False(GameManager.Instance.GetComponents<AudioSource>()[0].isPlaying);

        // Language button 1 sets Language to 3. The settings title and the HUD title both change
        // to the new language, whose test strings end in " de".
        setting.Btn_ChangeLanguage(1);
        Assert.Equal(3, GameDataManager.Instance.Language);
        Assert.EndsWith(" de", Play.Text("133"));
        Assert.Equal(Play.Text("133"), setting.m_TitleText.text);
        Assert.Equal(Play.Text("204"), common.m_MissionNameText.text);

        // Like opens AppConst.LikeUrl, and more games opens its window.
        setting.Btn_Like();
        Assert.Contains(AppConst.LikeUrl, Application.OpenedUrls);
        setting.Btn_MoreGame();
        Assert.True(Game.Window<Window_MoreGame>(WindowName.Window_MoreGame).gameObject.activeSelf);
        setting.Btn_RemoveAdClick();
        Assert.True(setting.m_AdRemoveGo.activeSelf);
        // After 0.5 s the remove-ad purchase has not saved BuyAd, and the load icon is hidden
        // again.
        setting.Btn_RemoveAd();
        Host.Run(0.5f);
        Assert.False(GameDataManager.Instance.GetPurchaseInfo("BuyAd"));
        Assert.False(UIRoot.Instance.m_LoadIconGo.activeSelf);
        // The store answers the restore at once; its 30 s time-out must not show the failure dialog later.
        setting.Btn_RestorePurchase();
        Assert.Equal(Play.Text(TextID.RestorePurchaseFailed), UIRoot.Instance.m_FloatingText.text);
        Assert.False(UIRoot.Instance.m_LoadIconGo.activeSelf);
        Host.Run(31f);
        Assert.False(Play.Dialog()?.gameObject.activeSelf ?? false);

        // Back to start closes settings, clears the current mission and shows the start window.
        setting.Btn_BackToStart();
        Assert.False(setting.gameObject.activeSelf);
        Assert.Null(MissionManager.Instance.m_MissionNow);
        Assert.True(Game.Window<Window_Start>(WindowName.Window_Start).gameObject.activeSelf);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job24_EndSelect_OffersReachedEndingsAndMailOpensTheRatingPage()
    {
        Play.InMission();
        // Clearing the mail rating trigger on the prefab lets the test see the window turn it on
        // after its delay.
        Play.Prefab<Window_Mail>().m_AppriseTrigger.raycastTarget = false;
        Game.Mission<Mission12>();
        // With CompleteJigsaw1Part saved, ending 0 is offered and ending 1 is hidden.
        GameDataManager.Instance.SaveOperationData("CompleteJigsaw1Part");
        var end = WindowManager.Instance.OpenWindow<Window_EndSelect>(WindowName.Window_EndSelect);
        Assert.True(end.m_EndGos[0].activeSelf);
        Assert.False(end.m_EndGos[1].activeSelf);
        Assert.Equal(Play.Text("144"), end.m_Texts[1].text);
        // Choosing ending 1 closes the window, stays in Mission12 and stores 1 in m_EndIndex.
        end.Btn_EndSlect(1);
        Assert.False(end.gameObject.activeSelf);
        Assert.IsType<Mission12>(MissionManager.Instance.m_MissionNow);
        Assert.Equal(1, Game.Get(GameDataManager.Instance, "m_EndIndex"));

        var mail = WindowManager.Instance.OpenWindow<Window_Mail>(WindowName.Window_Mail);
        // The rating trigger turns on between 0.9 s and 1.1 s after opening.
        Host.Run(0.9f);
        Assert.Equal(Play.Text("2078"), mail.m_Title.text);
        Assert.False(mail.m_AppriseTrigger.raycastTarget);
        Host.Run(0.2f);
        Assert.True(mail.m_AppriseTrigger.raycastTarget);
        // Clicking the mail opens the like link and closes the window.
        mail.Btn_MailClick();
        Assert.Contains(AppConst.LikeUrl, Application.OpenedUrls);
        Assert.False(mail.gameObject.activeSelf);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job26_Helpers_TapShowsTextPlaysSoundTipPicFitsAndLogReopensClearsAndCloses()
    {
        var gm = Play.StartWithServer(false, Play.Start);
        var prefab = Game.Mission<Mission4>();
        // The helper components are added to the Mission4 prefab before StartMission, so the
        // started scene carries them. TipPic starts hidden and the log window starts closed.
        Layout.Child<ShowFloating>(prefab.transform).m_TextId = "2071";
        Layout.Child<UIPlaySound>(prefab.transform);
        Layout.Child<TipPic>(prefab.transform).gameObject.SetActive(false);
        Layout.Child<LogToScreen>(prefab.transform).m_DrawWindow = false;
        gm.StartMission(MissionName.Mission4);
        var scene = MissionManager.Instance.m_MissionNow;
        var tap = new PointerEventData(null);

        // A tap on ShowFloating floats its text id through the HUD.
        scene.GetComponentInChildren<ShowFloating>().OnPointerClick(tap);
        Assert.True(Game.Window<Window_Common>(WindowName.Window_Common).m_FloatingGo.activeSelf);
        Assert.Equal(Play.Text("2071"), Game.Window<Window_Common>(WindowName.Window_Common).m_FloatingText.text);

        var sound = scene.GetComponentInChildren<UIPlaySound>();
        ((IPointerClickHandler)sound).OnPointerClick(tap);
        // UIPlaySound plays its clip as a one-shot on GameManager's third AudioSource.
        Assert.Same(sound.m_AudioClip, GameManager.Instance.GetComponents<AudioSource>()[2].OneShots.Last());

        var pic = scene.GetComponentsInChildren<TipPic>(true).Single();
        // Init shows the picture, sets its sprite and changes the fitter ratio from 2 to 1 for
        // this sprite.
        pic.m_Fitter.aspectRatio = 2f;
        var sprite = new Sprite();
        pic.Init(sprite);
        Assert.True(pic.gameObject.activeSelf);
        Assert.Same(sprite, pic.m_Image.sprite);
        Assert.Equal(1f, pic.m_Fitter.aspectRatio);

        var log = scene.GetComponentInChildren<LogToScreen>();
        // An ordinary log leaves the window shut; an error opens it, and the next step draws the
        // message.
        Debug.Log("note");
        Assert.False(log.m_DrawWindow);
        Debug.LogError("fault");
        Assert.True(log.m_DrawWindow);
        Host.Step();
        Assert.Contains("fault", GUILayout.Labels);
        // Clear empties the labels within two frames. Close shuts the window, and a later ordinary
        // log neither reopens it nor draws anything.
        GUILayout.Click = "Clear";
        Host.Frames(2);
        Assert.Empty(GUILayout.Labels);
        GUILayout.Click = "Close";
        Host.Step();
        Debug.Log("note");
        Host.Step();
        Assert.False(log.m_DrawWindow);
        Assert.Empty(GUILayout.Labels);
        Assert.Empty(Play.Exceptions());
    }
}
