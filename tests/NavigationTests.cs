using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NavigationTests
{
    [Fact]
    public void Job27_Navigation_StartMissionGoToAndBackToStart()
    {
        var gm = Play.Start();
        Play.Mission<Mission4>();
        Play.Mission<Mission11>();
        gm.StartMission(MissionName.Mission4);
        var first = MissionManager.Instance.m_MissionNow;
        Assert.IsType<Mission4>(first);
        Assert.Same(UIRoot.Instance.m_MissionPanel, first.transform.parent);
        Assert.False(Game.Window<Window_Start>(WindowName.Window_Start).gameObject.activeSelf);
        Assert.True(Game.Window<Window_Bag>(WindowName.Window_Bag).gameObject.activeSelf);
        Assert.True(Game.Window<Window_Common>(WindowName.Window_Common).gameObject.activeSelf);
        var load = UIRoot.Instance.m_LoadImage;
        Host.Run(1.9f);
        Assert.True(load.color.a > 0f);
        Host.Run(0.2f);
        Assert.Equal(0f, load.color.a, 3);

        first.Btn_GoToMission((int)MissionName.Mission11);
        Assert.IsType<Mission11>(MissionManager.Instance.m_MissionNow);
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal((int)MissionName.Mission11, GameDataManager.Instance.GetMissionData(AppConst.LastSceneTag));

        var map = WindowManager.Instance.OpenWindow<Window_Map>(WindowName.Window_Map).gameObject;
        gm.GoTo(MissionName.Mission4, false, map);
        Assert.True(load.raycastTarget);
        Host.Frames(2);
        Assert.False(map.activeSelf);
        Assert.Same(first, MissionManager.Instance.m_MissionNow);
        Assert.True(first.gameObject.activeSelf);
        Assert.Equal((int)MissionName.Mission11, GameDataManager.Instance.GetMissionData(AppConst.LastSceneTag));
        Host.Run(0.9f);
        Assert.True(load.raycastTarget);
        Host.Run(0.3f);
        Assert.False(load.raycastTarget);

        gm.BackToStart();
        Assert.Null(MissionManager.Instance.m_MissionNow);
        Assert.False(first.gameObject.activeSelf);
        Assert.False(Game.Window<Window_Bag>(WindowName.Window_Bag).gameObject.activeSelf);
        Assert.True(Game.Window<Window_Start>(WindowName.Window_Start).gameObject.activeSelf);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job28_Operations_PickedItemIsUsedOnTheSceneAndCallsTheMission()
    {
        var gm = Play.Start();
        var m = Play.Mission<Mission8>();
        var pick = Layout.Child<ItemData>(m.transform);
        pick.m_OperationName = "GetM8Fish";
        pick.m_ItemName = "M8Fish";
        var hook = Layout.Child<OperationBase>(m.transform);
        hook.m_OperationName = "HookBukkit";
        hook.m_NeedItemName = "M8Fish";
        m.m_OperationDatas[0].m_ChapterOperationDatas = new OperationBase[] { pick, hook };
        gm.StartMission(MissionName.Mission8);
        var mission = (Mission8)MissionManager.Instance.m_MissionNow;
        var ops = mission.m_OperationDatas[0].m_ChapterOperationDatas;
        var bag = Game.Window<Window_Bag>(WindowName.Window_Bag);

        ops[0].Btn_Operation();
        Assert.True(GameDataManager.Instance.GetOpreationData("GetM8Fish"));
        Assert.False(ops[0].gameObject.activeSelf);
        Assert.True(bag.GetItem("M8Fish", out var fish));
        Assert.Contains("M8Fish", GameDataManager.Instance.m_BagData);
        Host.Run(0.5f);

        fish.Btn_ItemClick();
        ops[1].Btn_Operation();
        Assert.True(GameDataManager.Instance.GetOpreationData("HookBukkit"));
        Assert.False(bag.GetItem("M8Fish", out _));
        Assert.Empty(GameDataManager.Instance.m_BagData);
        Host.Run(2.1f);
        Assert.Equal(-50f, mission.m_HookRopeTrans.anchoredPosition.y, 2);
        Assert.Same(mission.m_HookRopeTrans, mission.m_HookBukkitTrans.parent);
        Assert.Empty(Play.Exceptions());
    }
}
