/*
 * Drives the start window's buttons and checks what they open, move, save and play. Mission entry,
 * the slide between the button and extras panels, the unlock dialog followed by the tap guide, and
 * the daily brew drawer with its shake reward and countdown are covered. Save deletion, the random
 * menu character and weather, and the outside links are checked too. Time moves only through
 * Host.Run and Host.Frames, so each wait is sized to let one tween or one load finish. Most tests
 * end by requiring that the game logged no exception apart from the known preload noise.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class StartWindowTests
{
    [Fact]
    public void Job9_Start_ClosesTheWindowAndOpensBagCommonAndMission2()
    {
        Game.Start();
        // EnterMission2 presses Btn_Start on a fresh save, which leads into Mission2.
        var mission = Play.EnterMission2();
        Assert.False(Play.StartWindow().gameObject.activeSelf);
        Assert.True(Game.Window<Window_Bag>(WindowName.Window_Bag).gameObject.activeSelf);
        Assert.True(Game.Window<Window_Common>(WindowName.Window_Common).gameObject.activeSelf);
        Assert.Equal(MissionName.Mission2, mission.m_MissionName);
        Assert.True(mission.gameObject.activeInHierarchy);
        // The loaded mission is parented under UIRoot's mission panel rather than left at the
        // scene root.
        Assert.Same(UIRoot.Instance.m_MissionPanel, mission.transform.parent);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job10_Extras_SlideThePanelsAndEnterMission16()
    {
        Game.Start();
        var start = Play.StartWindow();
        // Placing the extras panel 800 to the left gives a known start; after the slide both
        // panels have moved 800 to the right, and the back button moves them both 800 back.
        start.m_ExtraPanel.anchoredPosition = new Vector2(-800f, 0f);
        start.Btn_Extra();
        Host.Run(0.3f);
        Assert.Equal(0f, start.m_ExtraPanel.anchoredPosition.x);
        Assert.Equal(800f, start.m_ButtonPanel.anchoredPosition.x);
        start.Btn_ExtraBack();
        Host.Run(0.3f);
        Assert.Equal(-800f, start.m_ExtraPanel.anchoredPosition.x);
        Assert.Equal(0f, start.m_ButtonPanel.anchoredPosition.x);
        // Mission16 must be registered as a prefab before Btn_EnterExtra, or the load would find
        // no asset.
        Layout.Prefab<Mission16>("Mission16");
        start.Btn_EnterExtra((int)MissionName.Mission16);
        Host.Frames(3);
        Assert.Equal(MissionName.Mission16, MissionManager.Instance.m_MissionNow.m_MissionName);
        Assert.True(MissionManager.Instance.m_MissionNow.gameObject.activeInHierarchy);
        Assert.False(start.gameObject.activeSelf);
        // After entering, the game mask is off again so taps reach the mission.
        Assert.False(UIRoot.Instance.m_GameMask.enabled);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job11_ChargeUnLock_ShowsTheUnlockDialogThenTheClickGuide()
    {
        Game.Start();
        var start = Play.StartWindow();
        var data = GameDataManager.Instance;
        var guide = UIRoot.Instance.m_Guide;
        // With "UnlockEnd1" saved, ChargeUnLock shows the unlock dialog with text 2058, and Yes
        // opens the click guide.
        data.SavePurchaseInfo("UnlockEnd1");
        start.ChargeUnLock();
        Assert.Equal(Play.Text(TextID.UnLockTitle), Play.Dialog().m_CWTitleText.text);
        Assert.Equal(LanguageManager.Instance.GetText("2058"), Play.Dialog().m_CWContent.text);
        Play.Yes();
        Assert.True(guide.gameObject.activeSelf);
        // A tap at the origin leaves the guide open.
        Game.TapGuide(0f, 0f);
        Assert.True(guide.gameObject.activeSelf);
        // The guide then takes taps at (300, 80) and (-285, 0), which save "GuideEnd1", and a tap
        // at (-190, 0), which closes it and saves "GuideEnd".
        Game.TapGuide(300f, 80f);
        Game.TapGuide(-285f, 0f);
        Assert.True(data.GetPurchaseInfo("GuideEnd1"));
        Assert.False(data.GetPurchaseInfo("GuideEnd"));
        Game.TapGuide(-190f, 0f);
        Assert.False(guide.gameObject.activeSelf);
        Assert.True(data.GetPurchaseInfo("GuideEnd"));

        // The second unlock saves "GuideEnd2" as soon as ChargeUnLock runs and shows text 2059,
        // and Yes opens no guide.
        data.SavePurchaseInfo("UnlockEnd2");
        start.ChargeUnLock();
        Assert.True(data.GetPurchaseInfo("GuideEnd2"));
        Assert.Equal(LanguageManager.Instance.GetText("2059"), Play.Dialog().m_CWContent.text);
        Play.Yes();
        Assert.False(guide.gameObject.activeSelf);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job12_DailyBrew_ShakePaysGoldThenCountsDownAndTheDrawerWalksBack()
    {
        Play.StartWithServer();
        var start = Play.StartWindow();
        var data = GameDataManager.Instance;
        start.Btn_DrewClick();
        // While the drawer is open, only the back trigger takes taps.
        Assert.False(start.m_DrewImage.raycastTarget);
        Assert.True(start.m_DrewBackTrigger.raycastTarget);
        Host.Run(0.5f);
        Assert.Equal(new Vector2(284f, -370f), start.m_DrewPanel.anchoredPosition);
        Play.Shake();
        int gold = data.GoldCount;
        // The shake adds 1 to 5 gold to the starting 5, and the dialog shows the added amount,
        // gold minus 5.
        Assert.InRange(gold, 6, 10);
        Assert.InRange(data.LastSignTime, data.ServerTime.Value, data.ServerTime.Value + 60);
        Assert.Contains((gold - 5).ToString(), Play.Dialog().m_CWContent.text);
        Host.Run(1.5f);
        // Two seconds under two hours are left, counted from the LastSignTime just saved.
        Assert.Equal("01:59:58", start.m_SignTimeText.text);
        // A shake while the countdown runs pays nothing.
        Play.Shake();
        Assert.Equal(gold, data.GoldCount);
        // Two back presses with waits of 0.6 and 0.3 seconds bring the drawer fully home and
        // restore the tap targets.
        start.Btn_DrewBack();
        Host.Run(0.6f);
        start.Btn_DrewBack();
        Host.Run(0.3f);
        Assert.Equal(Vector2.zero, start.m_DrewPanel.anchoredPosition);
        Assert.True(start.m_DrewImage.raycastTarget);
        Assert.False(start.m_DrewBackTrigger.raycastTarget);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job12_NoServerTime_ShowsConnectionFailedAndAShakePaysNothing()
    {
        Game.Start();
        var start = Play.StartWindow();
        start.Btn_DrewClick();
        // Without a server time the drawer shows the connection-failed text; a shake pays nothing
        // and schedules no reminder.
        Assert.Equal(Play.Text(TextID.ConnectionFialContent), Play.Dialog().m_CWContent.text);
        start.Btn_DrewBack();
        Assert.Equal(new Vector2(284f, -370f), start.m_DrewPanel.anchoredPosition);
        Play.Shake();
        Assert.Equal(5, GameDataManager.Instance.GoldCount);
        Assert.Empty(AndroidNotifications.Scheduled);
    }

    [Fact]
    public void Job13_DeleteInfos_KeepsLanguageAndSoundAndClearsTheRest()
    {
        Game.Start();
        var data = GameDataManager.Instance;
        // Language and sound are set away from their defaults so that keeping them after the
        // delete can be seen.
        data.Language = 3;
        data.IsOpenSound = false;
        data.GoldCount = 20;
        data.SaveGetBagData("M1Box");
        data.SavePurchaseInfo("UnlockEnd1");
        Play.EnterMission2();
        var bag = Game.Window<Window_Bag>(WindowName.Window_Bag);
        Assert.Contains(bag.GetComponentsInChildren<BagItem>(), item => item.m_Info != null);
        GameManager.Instance.BackToStart();
        Play.StartWindow().Btn_DeleteInfos();
        // The delete clears the already-built bag items at once, before any restart.
        Assert.DoesNotContain(bag.GetComponentsInChildren<BagItem>(), item => item.m_Info != null);
        // Restarting from the written files shows language and sound kept, gold back to 5, bag and
        // purchases empty, and ChapterIndex back to 1.
        Game.Start(keepSave: true);
        data = GameDataManager.Instance;
        Assert.Equal(3, data.Language);
        Assert.False(data.IsOpenSound);
        Assert.Equal(5, data.GoldCount);
        Assert.Empty(data.m_BagData);
        Assert.Empty(data.m_PurchaseDic);
        Assert.Equal(2, data.GetMissionData(AppConst.LastSceneTag, 2));
        Assert.Equal(1, data.ChapterIndex);
    }

    [Fact]
    public void Job14_MenuDressing_CharacterByUnlocksAndRainWithLightning()
    {
        Game.Start();
        var start = Play.StartWindow();
        var shown = start.m_ChacaterParent.GetComponentsInChildren<ChacaterBase>();
        // A fresh save shows only the ChXXYNormal character.
        Assert.IsType<ChXXYNormal>(Assert.Single(shown));
        GameDataManager.Instance.SavePurchaseInfo("UnLockBaiHu");
        // After "UnLockBaiHu" is saved, 40 calls to RandomChacater each leave exactly one
        // character, and three different types turn up.
        var seen = Enumerable.Range(0, 40).Select(i =>
        {
            start.RandomChacater();
            return Assert.Single(start.m_ChacaterParent.GetComponentsInChildren<ChacaterBase>()).GetType();
        }).Distinct();
        Assert.Equal(3, seen.Count());
        // One background plus reopening the window activates that background and starts the rain
        // source; 5.1 seconds later a lightning flash effect has played.
        start.m_BgGos = new[] { start.m_BgGos[0] };
        WindowManager.Instance.OpenWindow<Window_Start>(WindowName.Window_Start);
        Assert.True(start.m_BgGos[0].activeSelf);
        Assert.True(Play.Sources()[1].isPlaying);
        Host.Run(5.1f);
        Assert.Contains(Play.Sources()[2].OneShots, clip => clip.name == "effect_flash");
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job15_Links_OpenTheStorePagesMoreGamesAndTheAdRemoval()
    {
        Game.Start();
        var start = Play.StartWindow();
        start.Btn_Like();
        start.Btn_Privacy();
        start.Btn_MoreGame();
        var more = Game.Window<Window_MoreGame>(WindowName.Window_MoreGame);
        Assert.True(more.gameObject.activeSelf);
        more.Btn_IconClick(3);
        Assert.Same(more.m_Sprites[3], more.m_Bg.sprite);
        more.Btn_BgClick();
        // The three links open in press order; the more-games link is the one for the background
        // chosen with icon 3.
        Assert.Equal(AppConst.LikeUrl, Application.OpenedUrls[0]);
        Assert.EndsWith("/privacy.html", Application.OpenedUrls[1]);
        Assert.EndsWith("room9.ggplay", Application.OpenedUrls[2]);
        GameDataManager.Instance.SavePurchaseInfo("BuyAd");
        // With "BuyAd" saved, Btn_RemoveAd opens the settings window on its ad-removal part and
        // hides both the settings part and the remove-ad button.
        start.Btn_RemoveAd();
        var setting = Game.Window<Window_Setting>(WindowName.Window_Setting);
        Assert.True(setting.m_AdRemoveGo.activeSelf);
        Assert.False(setting.m_SetttingGo.activeSelf);
        Assert.False(setting.m_BtnRemoveAdGo.activeSelf);
        Assert.Empty(Play.Exceptions());
    }
}
