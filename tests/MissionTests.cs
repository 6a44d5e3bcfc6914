/*
 * Tests that drive the game's missions through a simulated host with xUnit. Each test opens one
 * mission through Open, which restarts the game, lets a layout callback shape the mission's
 * objects, saves progress keys and only then starts the mission, so the mission begins already
 * seeing those keys. The test then moves time forward with Host.Run or Host.Frames, taps
 * operations, clicks through chats or guide holes, and checks saved keys, scene objects, music and
 * which mission is current. The tests share state only through the game's singletons
 * (GameDataManager, MissionManager, SoundManager, UIRoot), and each run starts over through Begin.
 * Most tests end with NoFaults.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game;

public class MissionTests
{
    /// <summary>Gives the mission's first chapter a tap operation of each name, needing no item.</summary>
    static void Ops(MissionBase m, params string[] names)
    {
        // Replaces the whole operation list of chapter 0, so the mission must have at least one
        // chapter entry, and any operations it already had are dropped.
        m.m_OperationDatas[0].m_ChapterOperationDatas = names.Select(o =>
        {
            // The object is named after its operation, so "GetM2Key" yields a child called
            // "GetM2Key" under the mission.
            var op = Layout.Child<OperationBase>(m.transform, o);
            op.m_OperationName = o;
            // An empty item name means tapping the operation needs nothing from the bag.
            op.m_NeedItemName = "";
            return op;
        }).ToArray();
    }

    /// <summary>Starts the game with the save keys set, registers the mission's layout and opens it.</summary>
    static T Open<T>(MissionName name, Action<T> layout, params string[] saved) where T : MissionBase
    {
        // Passing false starts from a fresh save, unlike the overload a restart test calls with
        // true.
        return Open(false, name, layout, saved);
    }

    /// <summary>The same with the save of the last run kept, as a restart finds it.</summary>
    static T Open<T>(bool keepSave, MissionName name, Action<T> layout, params string[] saved) where T : MissionBase
    {
        // Begins the game before anything else, so the singletons that the layout callback and the
        // save calls use already exist.
        Begin(keepSave);
        var m = Mission<T>();
        // The layout runs before the mission starts, so changes to its objects (operations,
        // triggers, registered missions) are in place when it starts.
        if (layout != null) layout(m);
        // Each key is saved before StartMission, so the mission starts as if those steps were
        // already done; for example "WatchChat3" lets Mission1 skip that chat.
        foreach (var k in saved) GameDataManager.Instance.SaveOperationData(k);
        GameManager.Instance.StartMission(name);
        // Two frames let the mission's start logic run before the caller reads its state.
        Host.Frames(2);
        // The cast throws if the started mission isn't of type T, which also fails the test when
        // the wrong scene comes up.
        return (T)MissionManager.Instance.m_MissionNow;
    }

    /// <summary>Starts the game, with what the common windows' layouts hold beyond Layout's.</summary>
    static void Begin(bool keepSave)
    {
        Game.Start(keepSave);
        // Clears Host.Log so entries from the start-up don't carry into the test.
        Host.Log.Clear();
    }

    /// <summary>Taps the current mission's operation of that name.</summary>
    static void Tap(string operation)
    {
        // Searches every chapter, not just the first, and takes the first operation with a
        // matching name; First throws if no operation has that name, so a misspelt name fails the
        // test at once.
        Now.m_OperationDatas.SelectMany(c => c.m_ChapterOperationDatas).First(o => o.m_OperationName == operation).Btn_Operation();
    }

    static MissionBase Now { get { return MissionManager.Instance.m_MissionNow; } }

    static Window_Chat Chat { get { return Game.Window<Window_Chat>(WindowName.Window_Chat); } }

    static Window_Common Common { get { return Game.Window<Window_Common>(WindowName.Window_Common); } }

    static void SaveGuides()
    {
        // Saves Guide1 to Guide18 inclusive (18 keys), so no guide step is left to interrupt the
        // mission.
        for (int i = 1; i <= 18; i++) GameDataManager.Instance.SavePurchaseInfo("Guide" + i);
    }

    /// <summary>
    /// Reads the clip of the first AudioSource on the sound manager; the tests read a second source
    /// through index 1.
    /// </summary>
    static string Bgm { get { return SoundManager.Instance.GetComponents<AudioSource>()[0].clip.name; } }

    /// <summary>Lets the open chat type its line, then clicks through to its end.</summary>
    static void EndChat()
    {
        // One second lets the chat type its line before any click.
        Host.Run(1f);
        // At most five clicks, so a chat that never closes can't hang the test; if it is still
        // open after five, the next assertion fails instead.
        for (int i = 0; i < 5 && Chat.gameObject.activeSelf; i++) Chat.Btn_ContentClick();
        // Two frames let whatever the chat's end triggers (saving its key, switching missions)
        // take effect.
        Host.Frames(2);
    }

    /// <summary>No chat starts until the key is saved; then the chat starts and is watched to its end.</summary>
    static void ChatWaitsFor(string key, string chat)
    {
        // Three frames give the chat time to start too soon; it must not.
        Host.Frames(3);
        Assert.False(Chat.gameObject.activeSelf);
        GameDataManager.Instance.SaveOperationData(key);
        Host.Frames(2);
        EndChat();
        // The chat's number gives its key, so ("GetM3InkStick", "7") checks that "WatchChat7" was
        // saved.
        Assert.True(Saved("WatchChat" + chat));
    }

    /// <summary>Exceptions the game logged, but the preload callbacks of prefabs no test registered.</summary>
    static void NoFaults()
    {
        var faults = Play.Exceptions();
        // The failure message puts each exception on its own line.
        Assert.True(faults.Length == 0, string.Join("\n", faults));
    }

    [Fact]
    public void Job29_Mission1_StoryChatsThenFirstGuideStepSavesGuide1()
    {
        var m = Open<Mission1>(MissionName.Mission1, null);
        // With no keys saved, Mission1 opens straight into a chat.
        Assert.True(Chat.gameObject.activeSelf);
        Assert.Equal("bgm_stardream", Bgm);
        // The first chat ends with WatchChat3 saved and the bed panel shown; the second switches
        // the music to bgm_dreamscene.
        EndChat();
        Assert.True(Saved("WatchChat3"));
        Assert.True(m.m_PanelBed.gameObject.activeSelf);
        EndChat();
        Assert.True(Saved("WatchChat4"));
        Assert.Equal("bgm_dreamscene", Bgm);
        EndChat();
        var guide = UIRoot.Instance.m_Guide;
        Assert.True(guide.gameObject.activeSelf);
        // The guide appears before any WatchChat54 is saved.
        Assert.False(Saved("WatchChat54"));
        Host.Frames(5);
        Assert.False(Chat.gameObject.activeSelf);
        // A tap 60 units to the right of the hole (x = -272) misses it, so Guide1 stays unsaved
        // until the tap at the hole itself.
        TapGuide(-332 + 60, 150);
        Assert.False(GameDataManager.Instance.GetPurchaseInfo("Guide1"));
        TapGuide(-332, 150);
        Assert.True(GameDataManager.Instance.GetPurchaseInfo("Guide1"));
        Host.Frames(2);
        Assert.True(m.m_PopVase.gameObject.activeSelf);
        Assert.True(guide.gameObject.activeSelf);
        // After Guide1 the vase pop opens and the guide's hole moves on to the next step at (-128,
        // 15).
        Assert.Equal(new Vector2(-128, 15), guide.m_HoleTrans.anchoredPosition);
        NoFaults();
    }

    [Fact]
    public void Mission1_ChainedGuideStepsShowTheSecondOnTheFirstClick()
    {
        var m = Open<Mission1>(MissionName.Mission1, x =>
        {
            // Saving Guide1 to Guide9 starts the guide at step 10.
            for (int i = 1; i <= 9; i++) GameDataManager.Instance.SavePurchaseInfo("Guide" + i);
        }, "WatchChat3", "WatchChat4", "WatchChat45");
        Assert.True(m.m_PopTable.gameObject.activeSelf);
        EndChat();
        var guide = UIRoot.Instance.m_Guide;
        Assert.Equal(new Vector2(505, -32), guide.m_HoleTrans.anchoredPosition);
        TapGuide(505, -32);
        // The one tap saves Guide10 and moves the hole at once to the next step at (-150, 96),
        // with no chat in between.
        Assert.True(GameDataManager.Instance.GetPurchaseInfo("Guide10"));
        Assert.True(guide.gameObject.activeSelf);
        Assert.Equal(new Vector2(-150, 96), guide.m_HoleTrans.anchoredPosition);
        Host.Frames(3);
        Assert.False(Chat.gameObject.activeSelf);
        TapGuide(-150, 96);
        Host.Frames(2);
        // Guide11 moves the hole on to (505, 83).
        Assert.True(GameDataManager.Instance.GetPurchaseInfo("Guide11"));
        Assert.Equal(new Vector2(505, 83), guide.m_HoleTrans.anchoredPosition);
        NoFaults();
    }

    [Fact]
    public void Mission1_ChapterCardStaysThreeSeconds()
    {
        // Skipping the opening chats and with WatchChat16 saved, the mission opens on the chapter
        // 3 card.
        var m = Open<Mission1>(MissionName.Mission1, x => SaveGuides(), "WatchChat3", "WatchChat4", "WatchChat45", "WatchChat16");
        Assert.True(Common.m_TitleImage.enabled);
        Assert.Equal("Ch3_en", Common.m_TitleImage.sprite.name);
        // At 2.5 s the card is still up and its screen image still takes clicks; by 3.5 s WatchCh3
        // is saved, ScriptChapter is 3 and clicks pass again.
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
        // With the painting drawn and both items owned, the mission opens on the painted room.
        var m = Open<Mission1>(MissionName.Mission1, x => SaveGuides(), "WatchChat3", "WatchChat4", "WatchChat45", "DrawM1Paint", "GetM2YanTai", "GetM1XuanPaper");
        Assert.True(m.m_ForeTrigger.raycastTarget);
        Assert.Equal(1f, m.m_DoorOpenImage.color.a);
        // For the first 0.5 s there is no chat while the background blocks clicks; by 1.5 s the
        // background takes no clicks and chat 5 is open.
        Host.Run(0.5f);
        Assert.False(Chat.gameObject.activeSelf);
        Assert.True(m.m_RealBg.raycastTarget);
        Host.Run(1f);
        Assert.False(m.m_RealBg.raycastTarget);
        Assert.True(Chat.gameObject.activeSelf);
        EndChat();
        Assert.True(Saved("WatchChat5"));
        // Chat 7 needs GetM3InkStick as well, checked through ChatWaitsFor.
        ChatWaitsFor("GetM3InkStick", "7");
        Assert.False(m.m_PanelBed.gameObject.activeSelf);
        // ServerTime is set before WatchChat17 is saved; only after that key does the bed panel
        // show again.
        GameDataManager.Instance.ServerTime = 1;
        GameDataManager.Instance.SaveOperationData("WatchChat17");
        Host.Frames(2);
        Assert.True(m.m_PanelBed.gameObject.activeSelf);
        EndChat();
        // The chat that follows ends with the mail window open.
        Assert.True(Game.Window<Window_Mail>(WindowName.Window_Mail).gameObject.activeSelf);
        NoFaults();
    }

    [Fact]
    public void Job30_Mission2_NewGameIntroThenChat2LeadsToMission1()
    {
        // Registering Mission1 gives the end of chat 2 a scene to switch to.
        var m = Open<Mission2>(MissionName.Mission2, x => Mission<Mission1>());
        Assert.Equal("bgm_stardream", Bgm);
        Assert.True(Common.m_TitleText.enabled);
        // The intro's title text goes after 5 s, then the chapter 1 card shows for up to 3 s more
        // before WatchCh1 is saved.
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
        // Chat 2 stores Mission1 as LastScene as it switches to it.
        Assert.Equal((int)MissionName.Mission1, GameDataManager.Instance.GetMissionData("LastScene"));
        Assert.IsType<Mission1>(MissionManager.Instance.m_MissionNow);
        NoFaults();
    }

    [Fact]
    public void Job40_Mission12_EndingWalksThroughTheMemoriesToEnding1()
    {
        // Each mission that the ending visits is registered here; chapter index 4 and all guide
        // keys put the game just before the ending.
        var m = Open<Mission12>(MissionName.Mission12, x =>
        {
            var m3 = Mission<Mission3>();
            m3.m_Chicken.m_MaxPos = new Vector2(100, 100);
            Mission<Mission1>();
            Mission<Mission2>();
            Mission<Mission4>();
            Mission<Mission5>();
            Mission<Mission11>();
            Mission<Mission14>();
            GameDataManager.Instance.ChapterIndex = 4;
            SaveGuides();
        }, "WatchCh1", "WatchChat2", "WatchChat6", "WatchChat7", "DrawM2Paint", "WatchChat9", "WatchChat17", "WatchChat19", "WatchChat20",
            "WatchChat3", "WatchChat4", "WatchChat45", "DrawM1Paint", "WatchChat5", "WatchChat18",
            "GetM5ChatBook", "WatchChat21", "WatchChat22", "WatchChat23", "WatchChat26", "GetM11Map", "WatchChat24", "WatchChat46");
        // The listed keys lead into the chapter 6 card, with ending index 1.
        Assert.Equal("Ch6_en", Common.m_TitleImage.sprite.name);
        Assert.Equal(1, Get(GameDataManager.Instance, "m_EndIndex"));
        // No chat up to 2.5 s; by 3.2 s the first memory chat is open.
        Host.Run(2.5f);
        Assert.False(Chat.gameObject.activeSelf);
        Host.Run(0.7f);
        // Each chat moves to the next scene in this order; the assertion message names the scene
        // whose chat failed to open.
        foreach (var next in new[] { typeof(Mission2), typeof(Mission4), typeof(Mission3), typeof(Mission1), typeof(Mission5), typeof(Mission11), typeof(Mission2), typeof(Mission12) })
        {
            Assert.True(Chat.gameObject.activeSelf, Now.GetType().Name);
            EndChat();
            Assert.IsType(next, Now);
        }
        // Back in Mission12 the title image is fully clear; two more chats keep the game there,
        // and 1.2 s later it moves to Mission14 with ending 1 unlocked.
        Assert.Equal(0f, Common.m_TitleImage.color.a);
        EndChat();
        EndChat();
        Assert.IsType<Mission12>(Now);
        Host.Run(1.2f);
        Assert.IsType<Mission14>(Now);
        Assert.True(GameDataManager.Instance.GetPurchaseInfo("UnlockEnd1"));
        NoFaults();
    }

    [Fact]
    public void Mission2_MillTurnsKeyTakesTheBroomPaintLeadsIntoChapter2()
    {
        var m = Open<Mission2>(MissionName.Mission2, x =>
        {
            // Three operations are enough; the broom is put in the bag so the test can see
            // GetM2Key take it.
            Ops(x, "MillM2BeanPowder", "GetM2Key", "DrawM2Paint");
            Mission<Mission7>();
            GameDataManager.Instance.SaveGetBagData("M3Broom");
        }, "WatchCh1", "WatchChat2", "WatchChat6", "WatchChat7");
        Tap("MillM2BeanPowder");
        Host.Run(1f);
        // One second into milling, the wheel has turned, and its handle is turned the opposite
        // way: the handle's z equals 360 minus the wheel's z, to one decimal place.
        Assert.NotEqual(0f, m.m_MillRotateTrans.localEulerAngles.z);
        Assert.Equal(360f - m.m_MillRotateTrans.localEulerAngles.z, m.m_MillHandleTrans.localEulerAngles.z, 1);
        // While milling, the wheel's sprite changes within 0.5 s.
        var frame = m.m_MillRotate.GetComponent<Image>().sprite;
        Host.Run(0.5f);
        Assert.NotEqual(frame, m.m_MillRotate.GetComponent<Image>().sprite);
        Host.Run(2f);
        // Four seconds in, the sprite no longer changes, so the frame animation has stopped.
        frame = m.m_MillRotate.GetComponent<Image>().sprite;
        Host.Run(0.5f);
        Assert.Equal(frame, m.m_MillRotate.GetComponent<Image>().sprite);
        Tap("GetM2Key");
        // Taking the key uses up M3Broom from the bag.
        Assert.DoesNotContain("M3Broom", GameDataManager.Instance.m_BagData);
        Tap("DrawM2Paint");
        // At 0.6 s the pen is at (134, 53) and no chat is open yet; by 1.2 s chat 9 is open.
        Host.Run(0.6f);
        Assert.Equal(new Vector2(134, 53), m.m_PenImage.rectTransform.anchoredPosition);
        Assert.False(Chat.gameObject.activeSelf);
        Host.Run(0.6f);
        EndChat();
        Assert.True(Saved("WatchChat9"));
        // Chat 9 moves the game to chapter 2 and Mission7.
        Assert.Equal(2, GameDataManager.Instance.ChapterIndex);
        Assert.IsType<Mission7>(Now);
        NoFaults();
    }

    [Fact]
    public void Mission2_MeetMemoryShowsOnceThenChat20EntersChapter3()
    {
        // With these keys the mission opens on the Meet card over its memory background, with no
        // chat open.
        var m = Open<Mission2>(MissionName.Mission2, x => Mission<Mission5>(),
            "WatchCh1", "WatchChat2", "WatchChat6", "WatchChat7", "DrawM2Paint", "WatchChat9", "WatchChat15", "WatchChat17", "WatchChat19");
        Assert.Equal("Meet_en", Common.m_TitleImage.sprite.name);
        Assert.True(m.m_MemoryBg.activeSelf);
        Assert.False(Chat.gameObject.activeSelf);
        // By 3.2 s WatchMeet is saved, and the chat that follows is chat 20, which moves to
        // chapter 3 and Mission5.
        Host.Run(3.2f);
        Assert.True(Saved("WatchMeet"));
        EndChat();
        Assert.True(Saved("WatchChat20"));
        Assert.Equal(3, GameDataManager.Instance.ChapterIndex);
        Assert.IsType<Mission5>(Now);
        NoFaults();
    }

    [Fact]
    public void Job31_Mission3_BeanPowderAndShovelDrawTheChickenThenChat7()
    {
        var m = Open<Mission3>(MissionName.Mission3, x =>
        {
            Ops(x, "SetM3BeanPowder", "ShovelM3Ground1");
            // The chicken's m_MaxPos is set to (100, 100) before the mission starts.
            x.m_Chicken.m_MaxPos = new Vector2(100, 100);
        }, "GetM2YanTai", "GetM1XuanPaper");
        var chicken = m.m_Chicken.GetComponent<RectTransform>();
        Tap("SetM3BeanPowder");
        Host.Run(0.6f);
        // Setting the bean powder walks the chicken to (458, 106.5) within 0.6 s.
        Assert.Equal(new Vector2(458, 106.5f), chicken.anchoredPosition);
        Tap("ShovelM3Ground1");
        Host.Run(0.6f);
        // Shovelling moves the chicken on to (298, 148) and the shovel to (-13.75, -174.9).
        Assert.Equal(new Vector2(298, 148), chicken.anchoredPosition);
        Assert.Equal(new Vector2(-13.75f, -174.9f), m.m_ShovelImage.rectTransform.anchoredPosition);
        Host.Run(3f);
        // Three seconds later the chicken is still at (298, 148).
        Assert.Equal(new Vector2(298, 148), chicken.anchoredPosition);
        ChatWaitsFor("GetM3InkStick", "7");
        NoFaults();
    }

    [Fact]
    public void Job32_Mission4_CandleLowersTheHandAndARestartKeepsItLow()
    {
        var m = Open<Mission4>(MissionName.Mission4, x => Ops(x, "SetM5Candle"));
        Assert.Equal("bgm_dreamscene", Bgm);
        Tap("SetM5Candle");
        Host.Run(1.1f);
        // Within 1.1 s the candle lowers the hand to y = -120.
        Assert.Equal(-120f, m.m_HandTrans.anchoredPosition.y);
        // Opening again with the save kept shows the hand still at -120, so its lowered state
        // comes back from the save.
        m = Open<Mission4>(true, MissionName.Mission4, null);
        Assert.Equal(-120f, m.m_HandTrans.anchoredPosition.y);
        NoFaults();
    }

    [Fact]
    public void Job33_Mission5_ChatBookOpensTheMemoryChats()
    {
        var m = Open<Mission5>(MissionName.Mission5, null);
        // Opening the first pop doesn't start a chat while GetM5ChatBook is unsaved.
        m.m_Pops[0].Btn_Open();
        Host.Frames(3);
        Assert.False(Chat.gameObject.activeSelf);
        GameDataManager.Instance.SaveOperationData("GetM5ChatBook");
        Host.Frames(2);
        Assert.True(Chat.gameObject.activeSelf);
        // Once the key is saved, the chat opens and the pop closes.
        Assert.False(m.m_Pops[0].gameObject.activeSelf);
        EndChat();
        Assert.True(Saved("WatchChat21"));
        Assert.Equal("bgm_normalmemory", Bgm);
        // One second after chat 21 the Book card shows; the memory is still hidden at 3 s and
        // shown at 4.2 s.
        Host.Run(1f);
        Assert.Equal("Book_en", Common.m_TitleImage.sprite.name);
        Host.Run(2f);
        Assert.False(m.m_MemoryGo.activeSelf);
        Host.Run(1.2f);
        Assert.True(m.m_MemoryGo.activeSelf);
        EndChat();
        Assert.True(Saved("WatchChat22"));
        Assert.False(Chat.gameObject.activeSelf);
        // Chat 23 opens 0.5 s after chat 22 ends; after it the memory hides, the music returns to
        // bgm_dreamscene and no chat follows.
        Host.Run(0.5f);
        EndChat();
        Assert.True(Saved("WatchChat23"));
        Assert.False(m.m_MemoryGo.activeSelf);
        Assert.Equal("bgm_dreamscene", Bgm);
        Host.Frames(3);
        Assert.False(Chat.gameObject.activeSelf);
        NoFaults();
    }

    [Fact]
    public void Mission5_HandsWashAndWipeAndARestartHidesThem()
    {
        Action<Mission5> layout = x =>
        {
            // Image components are added to every hand and to the rag so the assertions can read
            // their alpha.
            foreach (var t in x.m_WashVatHandTrans.Concat(x.m_WipeHandTrans).Append(x.m_RagTrans)) t.gameObject.AddComponent<Image>();
            Ops(x, "M5WashHand", "M5WipeHand", "M5Kneel");
        };
        // The type argument comes from layout's Action<Mission5>.
        var m = Open(MissionName.Mission5, layout);
        // After the grass is moved, the damp flower takes no clicks.
        m.Btn_MoveGrass();
        Assert.False(m.m_FlowerDampImage.raycastTarget);
        Tap("M5WashHand");
        // Right after washing starts, the first wipe hand is fully opaque.
        Assert.Equal(1f, m.m_WipeHandTrans[0].GetComponent<Image>().color.a);
        Host.Run(6f);
        // Six seconds of washing bring the first vat hand to (-100, -425).
        Assert.Equal(new Vector2(-100, -425), m.m_WashVatHandTrans[0].anchoredPosition);
        Tap("M5WipeHand");
        Host.Run(4.2f);
        // After 4.2 s of wiping, the rag is at (-100, -330) and shares a parent with the second
        // wipe hand.
        Assert.Equal(new Vector2(-100, -330), m.m_RagTrans.anchoredPosition);
        Assert.Equal(m.m_RagTrans.parent, m.m_WipeHandTrans[1].parent);
        Tap("M5Kneel");
        Host.Run(6.2f);
        Assert.Equal(new Vector2(154, 75), m.m_BookTrans.anchoredPosition);
        // A restart with the save kept runs the same layout; the second vat and wipe hands and the
        // big rag are then fully clear.
        m = Open(true, MissionName.Mission5, layout);
        Assert.Equal(0f, m.m_WashVatHandTrans[1].GetComponent<Image>().color.a);
        Assert.Equal(0f, m.m_WipeHandTrans[1].GetComponent<Image>().color.a);
        Assert.Equal(0f, m.m_RagBigImage.color.a);
        NoFaults();
    }

    [Fact]
    public void Job34_Mission6_TablesShareAKeyAndTheBedroomUnlocksTheDemon()
    {
        var m = Open<Mission6>(MissionName.Mission6, x =>
        {
            Ops(x, "OpenM6LeftTable", "OpenM6RightTable");
            // M6Key is put in the bag so the test can watch it taken and used.
            GameDataManager.Instance.SaveGetBagData("M6Key");
        });
        // The second AudioSource is already playing when the mission opens.
        Assert.True(SoundManager.Instance.GetComponents<AudioSource>()[1].isPlaying);
        EndChat();
        Assert.True(Saved("WatchChat11"));
        Tap("OpenM6LeftTable");
        // The left table leaves M6Key in the bag and the right table uses it up.
        Assert.Contains("M6Key", GameDataManager.Instance.m_BagData);
        Tap("OpenM6RightTable");
        Assert.DoesNotContain("M6Key", GameDataManager.Instance.m_BagData);
        m.Btn_EnterBedRoom();
        EndChat();
        // The bedroom's chat unlocks UnLockXXYDemon; chat 25 then waits for GetM11Map.
        Assert.True(GameDataManager.Instance.GetPurchaseInfo("UnLockXXYDemon"));
        ChatWaitsFor("GetM11Map", "25");
        NoFaults();
    }

    [Fact]
    public void Job35_Mission7_ChapterCardThenTheHallChatsLeadToMission13()
    {
        var m = Open<Mission7>(MissionName.Mission7, x =>
        {
            Ops(x, "OpenM6Room");
            // The main hall trigger is switched off first, so only WatchChat12 can switch it back
            // on.
            x.m_MainHallTrigger.raycastTarget = false;
            Mission<Mission13>();
        });
        Assert.Equal("Ch2_en", Common.m_TitleImage.sprite.name);
        Assert.False(Chat.gameObject.activeSelf);
        // The chapter 2 card is gone by 3.2 s, with WatchCh2 saved and ScriptChapter 2.
        Host.Run(3.2f);
        Assert.True(Saved("WatchCh2"));
        Assert.Equal(2, GameDataManager.Instance.GetMissionData("ScriptChapter"));
        EndChat();
        Assert.True(Saved("WatchChat10"));
        Host.Frames(3);
        // After chat 10 nothing more follows, and the hall stays blocked until WatchChat12 is
        // saved.
        Assert.False(Chat.gameObject.activeSelf);
        Assert.False(m.m_MainHallTrigger.raycastTarget);
        GameDataManager.Instance.SaveOperationData("WatchChat12");
        Host.Frames(2);
        Assert.True(m.m_MainHallTrigger.raycastTarget);
        EndChat();
        Assert.True(Saved("WatchChat13"));
        Tap("OpenM6Room");
        // Within 1.6 s opening the room moves the key to x = 93 and tilts it to 60 degrees on x.
        Host.Run(1.6f);
        Assert.Equal(93f, m.m_KeyTrans.anchoredPosition.x);
        Assert.Equal(60f, m.m_KeyTrans.localEulerAngles.x, 1);
        ChatWaitsFor("GetM11Map", "26");
        // Saving FightBoss starts a chat that ends in Mission13, which is also stored as
        // LastScene.
        GameDataManager.Instance.SaveOperationData("FightBoss");
        Host.Frames(2);
        EndChat();
        Assert.IsType<Mission13>(Now);
        Assert.Equal((int)MissionName.Mission13, GameDataManager.Instance.GetMissionData("LastScene"));
        NoFaults();
    }

    [Fact]
    public void Mission7_FightBeforeTheBossNeedsChapter3AndTheFiveSpells()
    {
        var m = Open<Mission7>(MissionName.Mission7, x =>
        {
            // The fight panel goes into the first panel slot before the mission starts.
            x.m_Panels[0] = x.m_PanelFight;
            Mission<Mission10>();
        }, "WatchCh2", "WatchChat10");
        // With the default chapter and no spells, fighting starts no chat.
        m.Btn_Fight();
        Assert.False(Chat.gameObject.activeSelf);
        GameDataManager.Instance.ChapterIndex = 3;
        for (int i = 1; i <= 5; i++) GameDataManager.Instance.SaveGetBagData("M5Spell" + i);
        // With chapter 3 and spells 1 to 5 in the bag, fighting runs two chats and then opens the
        // fight panel.
        m.Btn_Fight();
        EndChat();
        Assert.True(Chat.gameObject.activeSelf);
        EndChat();
        Assert.True(m.m_PanelFight.gameObject.activeSelf);
        UIRoot.Instance.ClosePanel();
        // With the panel closed and M5Spell5 used, fighting again runs one chat that moves to
        // chapter 4 and Mission10.
        GameDataManager.Instance.SaveUseBagData("M5Spell5");
        m.Btn_Fight();
        EndChat();
        Assert.Equal(4, GameDataManager.Instance.ChapterIndex);
        Assert.IsType<Mission10>(Now);
        NoFaults();
    }

    [Fact]
    public void Mission7_FightAfterTheBossPicksTheEndingByTheJigsawParts()
    {
        var m = Open<Mission7>(MissionName.Mission7, x =>
        {
            Mission<Mission12>();
            // UnlockEnd2 is saved before the mission starts.
            GameDataManager.Instance.SavePurchaseInfo("UnlockEnd2");
        }, "WatchCh2", "FightBoss", "CompleteJigsaw1Part");
        // With only the first jigsaw part, fighting opens the ending select window on its first
        // entry and stays in Mission7.
        m.Btn_Fight();
        var select = Game.Window<Window_EndSelect>(WindowName.Window_EndSelect);
        Assert.True(select.gameObject.activeSelf);
        Assert.True(select.m_EndGos[0].activeSelf);
        Assert.IsType<Mission7>(Now);
        GameDataManager.Instance.SaveOperationData("CompleteJigsaw2Part");
        m.Btn_Fight();
        Host.Frames(2);
        // With both parts, fighting sets ending index 3 and goes to Mission12.
        Assert.Equal(3, Get(GameDataManager.Instance, "m_EndIndex"));
        Assert.IsType<Mission12>(Now);
        NoFaults();
    }

    [Fact]
    public void Job36_Mission8_HookLowersTheBucketAndTheWaterPlays()
    {
        var m = Open<Mission8>(MissionName.Mission8, x =>
        {
            Ops(x, "HookBukkit", "SetM8BukkitRope", "PullM8Bukkit");
            // The water is hidden until the rope is set and plays once, hiding itself at the end.
            x.m_WaterAnim.gameObject.SetActive(false);
            // Set before the mission starts, so the water plays once and hides itself when the
            // rope is set.
            x.m_WaterAnim.m_Loop = false;
            x.m_WaterAnim.m_EndType = PlayFrameEndType.Disable;
        });
        // The second AudioSource plays here as well, with bgm_realscene on the first.
        Assert.True(SoundManager.Instance.GetComponents<AudioSource>()[1].isPlaying);
        Assert.Equal("bgm_realscene", Bgm);
        Tap("HookBukkit");
        Host.Run(0.9f);
        // At 0.9 s the bucket isn't yet under the rope; by 2.1 s it is, and the rope has dropped
        // to y = -50.
        Assert.NotEqual(m.m_HookRopeTrans, m.m_HookBukkitTrans.parent);
        Host.Run(1.2f);
        Assert.Equal(m.m_HookRopeTrans, m.m_HookBukkitTrans.parent);
        Assert.Equal(-50f, m.m_HookRopeTrans.anchoredPosition.y);
        var water = m.m_WaterAnim.GetComponent<Image>();
        Tap("SetM8BukkitRope");
        // Setting the rope starts the water from its first frame; by 0.35 s it has moved on, and
        // by 1.35 s it has hidden itself.
        Assert.Equal("m_Sprites0", water.sprite.name);
        Host.Run(0.35f);
        Assert.NotEqual("m_Sprites0", water.sprite.name);
        Host.Run(1f);
        Assert.False(water.gameObject.activeSelf);
        Tap("PullM8Bukkit");
        // Pulling shows the water again from its first frame and saves PullM8Bukkit.
        Assert.True(water.gameObject.activeSelf);
        Assert.Equal("m_Sprites0", water.sprite.name);
        Assert.True(Saved("PullM8Bukkit"));
        NoFaults();
    }

    [Fact]
    public void Job37_Mission9_OpenedDoorShowsThePaintingsWhoseChatLeadsToMission2()
    {
        var m = Open<Mission9>(MissionName.Mission9, x =>
        {
            // Both paintings start clear so the test can see the door's opening show the first
            // one.
            x.m_PaintImage.color = x.m_Paint2Image.color = Color.clear;
            // The door lock is built by hand with its operation name and no item data, and it is
            // the mission's only pop.
            var door = Layout.Child<Pop9_DoorLock>(x.transform);
            door.m_OpreationName = "OpenM9Door";
            door.m_ItemDatas = new ItemData[0];
            x.m_Pops = new PopBase[] { door };
            Mission<Mission2>();
        }, "WatchCh1", "WatchChat2", "WatchChat6", "WatchChat7");
        EndChat();
        Assert.True(Saved("WatchChat14"));
        Host.Frames(3);
        Assert.Equal(0f, m.m_PaintImage.color.a);
        var lock9 = (Pop9_DoorLock)m.m_Pops[0];
        lock9.Btn_Open();
        // A mask is selected before each slot is set: M7LeftMask into slot 0, M6RightMask into
        // slot 1.
        Select("M7LeftMask");
        lock9.Btn_SetMask(0);
        Select("M6RightMask");
        lock9.Btn_SetMask(1);
        Host.Run(2.2f);
        // By 2.2 s the closed door has faded out, its trigger is hidden and the painting is fully
        // shown.
        Assert.Equal(0f, m.m_DoorCloseImages[0].color.a);
        Assert.False(m.m_DoorCloseTrigger.gameObject.activeSelf);
        Assert.Equal(1f, m.m_PaintImage.color.a);
        // Steps at most 100 frames waiting for the chat, so a chat that never opens can't hang the
        // test.
        for (int i = 0; i < 100 && !Chat.gameObject.activeSelf; i++) Host.Step();
        EndChat();
        Assert.True(Saved("WatchChat15"));
        // Clicking the painting after chat 15 opens a chat that ends in Mission2, stored as
        // LastScene.
        m.Btn_PaintClick();
        EndChat();
        Assert.IsType<Mission2>(Now);
        Assert.Equal((int)MissionName.Mission2, GameDataManager.Instance.GetMissionData("LastScene"));
        NoFaults();
    }

    [Fact]
    public void Job38_Mission10_ChapterCardThenTheMapGuideThenChat59()
    {
        var m = Open<Mission10>(MissionName.Mission10, null);
        Assert.Equal("Ch4_en", Common.m_TitleImage.sprite.name);
        // The chapter 4 card lasts past 2.5 s and is gone by 3.2 s, with WatchCh4 saved and
        // ScriptChapter 4.
        Host.Run(2.5f);
        Assert.False(Saved("WatchCh4"));
        Host.Run(0.7f);
        Assert.True(Saved("WatchCh4"));
        Assert.Equal(4, GameDataManager.Instance.GetMissionData("ScriptChapter"));
        var cw = Game.Window<Window_CW>(WindowName.Window_CW);
        Assert.True(cw.gameObject.activeSelf);
        // Answering yes in the CW window leads, after 0.5 s, into the map guide.
        cw.Btn_CWYes();
        Host.Run(0.5f);
        // The two guide taps save WatchGuidMap1 and WatchGuidMap2 in turn; chat 59 then waits for
        // GetM10Book.
        TapGuide(-370, 300);
        Assert.True(GameDataManager.Instance.GetPurchaseInfo("WatchGuidMap1"));
        TapGuide(480, 0);
        Assert.True(GameDataManager.Instance.GetPurchaseInfo("WatchGuidMap2"));
        ChatWaitsFor("GetM10Book", "59");
        NoFaults();
    }

    [Fact]
    public void Job39_Mission11_MapChatsOpenTheMapThenCrossToMission6()
    {
        var m = Open<Mission11>(MissionName.Mission11, x => Mission<Mission6>());
        ChatWaitsFor("GetM11Map", "24");
        var map = Game.Window<Window_Map>(WindowName.Window_Map);
        Assert.True(map.gameObject.activeSelf);
        // Chat 24 opens the map with its sixth name background on m_NameSprites1.
        Assert.Equal("m_NameSprites1", map.m_NamesBg[5].sprite.name);
        EndChat();
        Assert.True(Saved("WatchChat46"));
        // Within 1.5 s of chat 46 the map closes and the game is in Mission6, stored as LastScene.
        Host.Run(1.5f);
        Assert.IsType<Mission6>(Now);
        Assert.False(map.gameObject.activeSelf);
        Assert.Equal((int)MissionName.Mission6, GameDataManager.Instance.GetMissionData("LastScene"));
        NoFaults();
    }

    [Fact]
    public void Job41_Mission13_MemoryUsesItsOwnBagAndTheGauzeCuresTheFox()
    {
        var m = Open<Mission13>(MissionName.Mission13, x =>
        {
            Ops(x, "SetM13Gauze");
            Mission<Mission7>();
            // M7Sword is saved into the bag before the memory starts.
            GameDataManager.Instance.SaveGetBagData("M7Sword");
        }, "WatchCh2");
        // Inside the memory the bag is empty even though M7Sword was saved.
        Assert.Empty(GameDataManager.Instance.m_BagData);
        Assert.Equal("Ch5_en", Common.m_TitleImage.sprite.name);
        Assert.Equal("bgm_normalmemory", Bgm);
        // The Ch5 card lasts past 2.5 s and is gone by 3.2 s; ScriptChapter is then 6, not 5.
        Host.Run(2.5f);
        Assert.False(Saved("WatchCh5"));
        Host.Run(0.7f);
        Assert.True(Saved("WatchCh5"));
        Assert.Equal(6, GameDataManager.Instance.GetMissionData("ScriptChapter"));
        Tap("SetM13Gauze");
        Host.Frames(2);
        Assert.True(Saved("CureM13Fox"));
        // Curing the fox saves CureM13Fox, gives back a bag holding only M7Sword and returns to
        // Mission7.
        Assert.Equal(new[] { "M7Sword" }, GameDataManager.Instance.m_BagData);
        Assert.IsType<Mission7>(Now);
        NoFaults();
    }

    [Fact]
    public void Job42_Mission14_EndingVerseFadesInThenTheTapGoesBackToStart()
    {
        // Both jigsaw parts found, the end memory sets ending 3; the scene goes on to the ending.
        Open<Mission12>(MissionName.Mission12, x => Mission<Mission14>(), "CompleteJigsaw1Part", "CompleteJigsaw2Part");
        // The end memory has set m_IsEndTime before the ending scene is opened.
        Assert.Equal(true, Get(GameDataManager.Instance, "m_IsEndTime"));
        // GoTo opens Mission14 directly, without waiting out Mission12's scene.
        GameManager.Instance.GoTo(MissionName.Mission14);
        var m = (Mission14)Now;
        Assert.Equal(7, GameDataManager.Instance.GetMissionData("ScriptChapter"));
        Assert.True(GameDataManager.Instance.GetPurchaseInfo("UnlockEnd3"));
        // Ending 3 shows the third background; the first stays off.
        Assert.True(m.m_EndBgs[2].enabled);
        Assert.False(m.m_EndBgs[0].enabled);
        Assert.False(m.m_Trigger.raycastTarget);
        // The tap stays off at 5.5 s; by 6.1 s the third verse is fully shown and the tap is on.
        Host.Run(5.5f);
        Assert.False(m.m_Trigger.raycastTarget);
        Host.Run(0.6f);
        Assert.Equal(1f, m.m_EndVerses[2].color.a);
        Assert.True(m.m_Trigger.raycastTarget);
        m.Btn_End();
        // Within 1.1 s of the tap, the start window shows, the mission hides, and the ending
        // fields are back to false and 0.
        Host.Run(1.1f);
        Assert.True(Game.Window<Window_Start>(WindowName.Window_Start).gameObject.activeSelf);
        Assert.False(m.gameObject.activeSelf);
        Assert.Equal(false, Get(GameDataManager.Instance, "m_IsEndTime"));
        Assert.Equal(0, Get(GameDataManager.Instance, "m_EndIndex"));
        NoFaults();
    }

    [Fact]
    public void Job44_Mission16_ArrowReloadsAndBackReturnsToStart()
    {
        // The shot trigger is switched off in the layout so the test can watch the reload switch
        // it on.
        var m = Extra<Mission16>(x => x.m_ShotTrigger.raycastTarget = false);
        Assert.False(m.m_ShotTrigger.raycastTarget);
        // By 1.6 s the arrow has reloaded: the trigger takes clicks again and the arrow is at (0,
        // -240).
        Host.Run(1.6f);
        Assert.True(m.m_ShotTrigger.raycastTarget);
        Assert.Equal(new Vector2(0, -240), m.m_ArrawTrans.anchoredPosition);
        m.Btn_BackToStart();
        Assert.False(m.gameObject.activeSelf);
        Assert.True(Game.Window<Window_Start>(WindowName.Window_Start).gameObject.activeSelf);
        // This test checks that Play.Errors() is empty rather than calling NoFaults.
        Assert.Empty(Play.Errors());
    }
}
