/*
 * Checks mission navigation and item operations through the game's singletons. Each test calls
 * Play.Start, sets up mission prefabs with Game.Mission, drives GameManager, then checks four
 * things: MissionManager's current mission, which windows are active, the load image and the
 * values kept in GameDataManager. Host.Run and Host.Frames advance time or frames so fades and
 * deferred steps finish before an assert reads them. Scene builds a mission holding one pickable
 * item and one spot that needs it, and the operation tests work through those two objects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NavigationTests
{
    [Fact]
    public void Job27_Navigation_StartMissionGoToAndBackToStart()
    {
        // Play.Start returns the game manager that the navigation calls below go through.
        var gm = Play.Start();
        // Both missions are set up before the first navigation call, so StartMission and the later
        // moves have them to load.
        Game.Mission<Mission4>();
        Game.Mission<Mission11>();
        gm.StartMission(MissionName.Mission4);
        var first = MissionManager.Instance.m_MissionNow;
        Assert.IsType<Mission4>(first);
        // A started mission is parented under UIRoot's mission panel, and starting it swaps the
        // start window for the bag and common windows.
        Assert.Same(UIRoot.Instance.m_MissionPanel, first.transform.parent);
        Assert.False(Game.Window<Window_Start>(WindowName.Window_Start).gameObject.activeSelf);
        Assert.True(Game.Window<Window_Bag>(WindowName.Window_Bag).gameObject.activeSelf);
        Assert.True(Game.Window<Window_Common>(WindowName.Window_Common).gameObject.activeSelf);
        // The load image fades out over about two seconds: at 1.9 s its alpha is still above zero,
        // and by 2.1 s it is zero to three decimal places.
        var load = UIRoot.Instance.m_LoadImage;
        Host.Run(1.9f);
        Assert.True(load.color.a > 0f);
        Host.Run(0.2f);
        Assert.Equal(0f, load.color.a, 3);

        // Leaving through the mission's own button hides the first mission instead of destroying
        // it, and records Mission11 under LastSceneTag.
        first.Btn_GoToMission((int)MissionName.Mission11);
        Assert.IsType<Mission11>(MissionManager.Instance.m_MissionNow);
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal((int)MissionName.Mission11, GameDataManager.Instance.GetMissionData(AppConst.LastSceneTag));

        // The map window is opened only so it can be handed to GoTo as the object to close once
        // the move is done.
        var map = WindowManager.Instance.OpenWindow<Window_Map>(WindowName.Window_Map).gameObject;
        // With false and the map, GoTo makes the load image block raycasts at once. Two frames
        // later the map is hidden and the same Mission4 instance is shown again, while
        // LastSceneTag keeps Mission11, unlike Btn_GoToMission above.
        gm.GoTo(MissionName.Mission4, false, map);
        Assert.True(load.raycastTarget);
        Host.Frames(2);
        Assert.False(map.activeSelf);
        Assert.Same(first, MissionManager.Instance.m_MissionNow);
        Assert.True(first.gameObject.activeSelf);
        Assert.Equal((int)MissionName.Mission11, GameDataManager.Instance.GetMissionData(AppConst.LastSceneTag));
        // The raycast block is still on at 0.9 s and is released by 1.2 s.
        Host.Run(0.9f);
        Assert.True(load.raycastTarget);
        Host.Run(0.3f);
        Assert.False(load.raycastTarget);

        // Going back to start clears the current mission, hides it and the bag, and shows the
        // start window again.
        gm.BackToStart();
        Assert.Null(MissionManager.Instance.m_MissionNow);
        Assert.False(first.gameObject.activeSelf);
        Assert.False(Game.Window<Window_Bag>(WindowName.Window_Bag).gameObject.activeSelf);
        Assert.True(Game.Window<Window_Start>(WindowName.Window_Start).gameObject.activeSelf);
        // Play.Exceptions gathers the exceptions logged during the run, and a passing test leaves
        // it empty.
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job28_Operations_PickedItemIsUsedOnTheSceneAndCallsTheMission()
    {
        Play.Start();
        // Scene lays out a pickable M8Fish, saved as "GetM8Fish", and a HookBukkit spot that needs
        // the fish.
        var mission = Scene<Mission8>("M8Fish", "HookBukkit");
        var ops = mission.m_OperationDatas[0].m_ChapterOperationDatas;
        var bag = Game.Window<Window_Bag>(WindowName.Window_Bag);

        // Picking the item saves its Get key, hides the pick and puts the fish both in the bag
        // window and in m_BagData.
        ops[0].Btn_Operation();
        Assert.True(GameDataManager.Instance.GetOpreationData("GetM8Fish"));
        Assert.False(ops[0].gameObject.activeSelf);
        Assert.True(bag.GetItem("M8Fish", out var fish));
        Assert.Contains("M8Fish", GameDataManager.Instance.m_BagData);
        Host.Run(0.5f);

        // The fish is selected before the spot is operated. Because Scene sets m_ItemDestroy,
        // using it saves HookBukkit and removes the fish from the window and from the data.
        fish.Btn_ItemClick();
        ops[1].Btn_Operation();
        Assert.True(GameDataManager.Instance.GetOpreationData("HookBukkit"));
        Assert.False(bag.GetItem("M8Fish", out _));
        Assert.Empty(GameDataManager.Instance.m_BagData);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Navigation_EachChapterEntrySetsUpThatChaptersLocksOnce()
    {
        var gm = Play.Start();
        Game.Mission<Mission4>();
        var prefab = Game.Mission<Mission10>();
        // The prefab gets five operation groups, all the same first group, and five chapter locks,
        // each with one trigger image, so chapter indexes 0 to 4 all exist.
        prefab.m_OperationDatas = Enumerable.Range(0, 5).Select(i => prefab.m_OperationDatas[0]).ToArray();
        prefab.m_ChapterLocks = Enumerable.Range(0, 5).Select(i => new ChapterLocks { m_Locks = new[] { new ChapterLock { m_Trigger = Layout.Child<Image>(prefab.transform) } } }).ToArray();
        // These records are saved before the mission starts. With ChapterIndex at 3, EnterChapter4
        // moves it to 4.
        GameDataManager.Instance.SavePurchaseInfo("WatchGuidMap2");
        GameDataManager.Instance.SaveOperationData("WatchCh4");
        GameDataManager.Instance.ChapterIndex = 3;
        gm.StartMission(MissionName.Mission4);

        gm.EnterChapter4();
        var mission = MissionManager.Instance.m_MissionNow;
        Assert.IsType<Mission10>(mission);
        Assert.Equal(4, GameDataManager.Instance.GetMissionData("ChapterIndex"));
        var triggers = mission.m_ChapterLocks.Select(c => c.m_Locks[0].m_Trigger).ToArray();
        // After entering chapter 4, only lock 4's trigger takes raycasts.
        Assert.Equal(new[] { false, false, false, false, true }, triggers.Select(t => t.raycastTarget));
        // Trigger 0 is switched back on by hand. It stays on after leaving and re-entering
        // Mission10 through GoTo, so the locks are set when a chapter is entered and not on each
        // mission load.
        triggers[0].raycastTarget = true;
        gm.GoTo(MissionName.Mission4);
        gm.GoTo(MissionName.Mission10);
        Assert.True(triggers[0].raycastTarget);

        // EnterChapter5 turns off trigger 4 and saves 5 under both ScriptChapter and ChapterIndex.
        gm.EnterChapter5();
        Assert.False(triggers[4].raycastTarget);
        Assert.Equal(5, GameDataManager.Instance.GetMissionData("ScriptChapter"));
        Assert.Equal(5, GameDataManager.Instance.GetMissionData("ChapterIndex"));
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Navigation_ASceneDestroyedOnCloseComesBackNewAndOthersAreKept()
    {
        var gm = Play.Start();
        // Only Mission4's prefab is flagged to be destroyed on close. Mission11 keeps the default.
        Game.Mission<Mission4>().m_CloseDestroy = true;
        Game.Mission<Mission11>();
        gm.StartMission(MissionName.Mission4);
        var first = MissionManager.Instance.m_MissionNow;
        gm.GoTo(MissionName.Mission11);
        var eleven = MissionManager.Instance.m_MissionNow;
        // One step lets the destroy take effect. Unity's overloaded == reports a destroyed object
        // as null, which is why the check uses == and not Assert.Null.
        Host.Step();
        Assert.True(first == null);
        // Going back to Mission4 builds a new instance, while Mission11 comes back as the same
        // object.
        gm.GoTo(MissionName.Mission4);
        Assert.IsType<Mission4>(MissionManager.Instance.m_MissionNow);
        Assert.NotSame(first, MissionManager.Instance.m_MissionNow);
        gm.GoTo(MissionName.Mission11);
        Assert.Same(eleven, MissionManager.Instance.m_MissionNow);
    }

    /// <summary>Starts in the mission with an item lying in it ("Get" + item) and a spot that needs the item.</summary>
    static T Scene<T>(string item, string operation) where T : MissionBase
    {
        // The mission is laid out before StartMission, and the returned mission's operation list
        // then holds these two objects.
        var m = Game.Mission<T>();
        var pick = Layout.Child<ItemData>(m.transform);
        // The pick's operation name is "Get" plus the item, e.g. "GetM8Fish", which is the key
        // Job28 reads back.
        pick.m_OperationName = "Get" + item;
        pick.m_ItemName = item;
        var spot = Layout.Child<OperationBase>(m.transform);
        spot.m_OperationName = operation;
        spot.m_NeedItemName = item;
        // With m_ItemDestroy set, the item leaves the bag once the spot uses it.
        spot.m_ItemDestroy = true;
        m.m_OperationDatas[0].m_ChapterOperationDatas = new OperationBase[] { pick, spot };
        // The MissionName is parsed from T's type name, so T must be named exactly like a
        // MissionName member, or Enum.Parse throws.
        GameManager.Instance.StartMission(System.Enum.Parse<MissionName>(typeof(T).Name));
        return (T)MissionManager.Instance.m_MissionNow;
    }

    [Fact]
    public void Operations_DoNothingUntilTheNeededItemIsSelected()
    {
        Play.Start();
        var mission = Scene<Mission4>("M4Hummer", "SetM5Candle");
        var ops = mission.m_OperationDatas[0].m_ChapterOperationDatas;
        // The spot is tried three times: before the pick, and after the pick with nothing
        // selected. None of these saves SetM5Candle.
        ops[1].Btn_Operation();
        ops[0].Btn_Operation();
        Host.Run(0.5f);
        ops[1].Btn_Operation();
        Assert.False(GameDataManager.Instance.GetOpreationData("SetM5Candle"));
        Assert.Empty(Play.Exceptions());
    }
}
