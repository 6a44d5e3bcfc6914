/*
 * Drives the sound, advertising, purchase and reminder services through the game's own windows.
 * Each test checks the effects on GameDataManager, the three audio sources, the shows
 * Advertisement records, the loading overlay and the scheduled Android notifications. Each test
 * starts a fresh game, mostly through Play.StartWithServer so a server time exists, then presses
 * buttons and advances time with the Host helpers. Tests set Advertisement.Available,
 * Advertisement.ShowResult and StandardPurchasingModule.PaymentProvider beforehand to choose which
 * ad or payment outcome the code sees.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

public class ServicesTests
{
    [Fact]
    public void Job5_Sound_FollowsTheSoundSetting()
    {
        Game.Start();
        var start = Play.StartWindow();
        var sources = Play.Sources();
        // Trimming the background list to its first entry leaves RandomWeather a single choice, so
        // the rain source is known to play in the checks below.
        start.m_BgGos = new[] { start.m_BgGos[0] };
        start.RandomWeather();
        // Counting one-shots first lets the mute step prove that pressing the sound button while
        // turning sound off plays no button effect.
        int effects = sources[2].OneShots.Count;
        start.Btn_SoundClick();
        Assert.False(GameDataManager.Instance.IsOpenSound);
        Assert.False(sources[0].isPlaying || sources[1].isPlaying);
        Assert.Equal(effects, sources[2].OneShots.Count);
        start.Btn_SoundClick();
        Assert.True(sources[0].isPlaying && sources[1].isPlaying);
        Assert.Equal("bgm_mainmenu", sources[0].clip.name);
        Assert.Equal("effect_button", sources[2].OneShots.Last().name);
        Play.EnterMission2();
        var setting = WindowManager.Instance.OpenWindow<Window_Setting>(WindowName.Window_Setting);
        setting.OpenSettting();
        // In a mission the settings window toggles the same IsOpenSound flag the start window
        // uses.
        setting.Btn_Sound();
        Assert.False(GameDataManager.Instance.IsOpenSound);
        Assert.False(sources[0].isPlaying);
        setting.Btn_Sound();
        Assert.True(sources[0].isPlaying);
        // Turning sound back on inside a mission resumes the music but leaves the rain source,
        // started by the menu weather, silent.
        Assert.False(sources[1].isPlaying);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job6_Ads_InterstitialOnMissionOpenRewardedAdPaysGold()
    {
        Play.StartWithServer();
        Play.EnterMission2();
        // Entering a mission with the server answer present shows exactly one interstitial,
        // recorded under "video".
        Assert.Equal(new[] { "video" }, Advertisement.Shown);
        var tips = Play.OpenTips();
        tips.Btn_WatchAd();
        Play.Yes();
        var data = GameDataManager.Instance;
        Assert.Equal("rewardedVideo", Advertisement.Shown.Last());
        // A finished rewarded video takes gold from the starting 5 to 6 and adds one to
        // WatchAdCount.
        Assert.Equal(6, data.GoldCount);
        Assert.Equal(1, data.WatchAdCount);
        Assert.True(Play.Dialog().gameObject.activeSelf);
        Assert.Equal(Play.Text(TextID.CongratulationsTitle), Play.Dialog().m_CWTitleText.text);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Interstitial_NotWithinTheCooldownNorWhenTheServerSaysNoNorAfterBuyAd()
    {
        Play.StartWithServer();
        Play.EnterMission2();
        var data = GameDataManager.Instance;
        GameManager.Instance.GoTo(MissionName.Mission2);
        // A second visit right after the first falls inside the interstitial cooldown, so the
        // count stays at one.
        Host.Frames(3);
        Assert.Single(Advertisement.Shown);
        // Running past AppConst.NormalAdCd lifts the cooldown, so the next two visits are blocked
        // only by IsShowAd being false and then by the "BuyAd" purchase.
        Host.Run(AppConst.NormalAdCd);
        data.IsShowAd = false;
        GameManager.Instance.GoTo(MissionName.Mission2);
        Host.Frames(3);
        data.IsShowAd = true;
        data.SavePurchaseInfo("BuyAd");
        GameManager.Instance.GoTo(MissionName.Mission2);
        Host.Frames(3);
        Assert.Single(Advertisement.Shown);
        // Clearing the purchase record removes the last blocker, and the fourth visit shows the
        // second interstitial.
        data.m_PurchaseDic.Clear();
        GameManager.Instance.GoTo(MissionName.Mission2);
        Host.Frames(3);
        Assert.Equal(2, Advertisement.Shown.Count);
    }

    [Fact]
    public void RewardedAd_NotReadyOrSkipped_PaysNothing()
    {
        Play.StartWithServer();
        Play.EnterMission2();
        var tips = Play.OpenTips();
        // Both cases, no ad ready and a ready ad that is skipped, must leave gold at 5 and show
        // the NoAd text.
        foreach (var ready in new[] { false, true })
        {
            Advertisement.Available = ready;
            Advertisement.ShowResult = ShowResult.Skipped;
            tips.Btn_WatchAd();
            Play.Yes();
            Assert.Equal(5, GameDataManager.Instance.GoldCount);
            Assert.Equal(Play.Text(TextID.NoAd), Play.Dialog().m_CWContent.text);
        }
        Assert.Equal(0, GameDataManager.Instance.WatchAdCount);
    }

    [Fact]
    public void Job7_Purchases_UnpaidFailClosesTheLoadingWithNoGold()
    {
        Play.StartWithServer();
        IAPManager.Instance.BuyProduct("jade_1");
        // Right after the request the loading icon is already hidden and the overlay lets taps
        // through; 31 seconds later no gold and no dialog have appeared.
        Assert.False(UIRoot.Instance.m_LoadIconGo.activeSelf);
        Assert.False(UIRoot.Instance.m_LoadImage.raycastTarget);
        Host.Run(31f);
        Assert.Equal(5, GameDataManager.Instance.GoldCount);
        Assert.Null(Play.Dialog());
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job7_PaidPurchases_AddGoldAndSaveBuyDiscountAndBuyAd()
    {
        Play.StartWithServer();
        Play.EnterMission2();
        var tips = Play.OpenTips();
        // Approving every product makes each Btn_BuyGold a paid purchase.
        StandardPurchasingModule.PaymentProvider = product => true;
        tips.Btn_BuyGold(1);
        var data = GameDataManager.Instance;
        // Product index 1 adds 15 gold: 5 + 15 = 20, and the dialog and the HUD show the new
        // numbers.
        Assert.Equal(20, data.GoldCount);
        Assert.True(Play.Dialog().gameObject.activeSelf);
        Assert.Contains("15", Play.Dialog().m_CWContent.text);
        Assert.Equal("20", Game.Window<Window_Common>(WindowName.Window_Common).m_GoldText.text);
        tips.Btn_BuyGold(2);
        tips.Btn_BuyGold(0);
        // Indices 2 and 0 together add 30 more (20 + 30 = 50) and save the "BuyDiscount" and
        // "BuyAd" flags, which hide their offers in the tips window.
        Assert.Equal(50, data.GoldCount);
        Assert.True(data.GetPurchaseInfo("BuyDiscount"));
        Assert.True(data.GetPurchaseInfo("BuyAd"));
        Assert.False(tips.m_DiscountPurchase.activeSelf);
        Assert.False(tips.m_RemoveAdPurchase.activeSelf);
        Assert.False(UIRoot.Instance.m_LoadIconGo.activeSelf);
        Assert.Empty(Play.Exceptions());
    }

    [Fact]
    public void Job8_SignReward_SchedulesAReminderThatCancelDrops()
    {
        Play.StartWithServer();
        // The first shake of the brew drawer pays the sign reward and schedules one reminder.
        Play.Brew(Play.StartWindow());
        var reminder = Assert.Single(AndroidNotifications.Scheduled);
        // The delay is AppConst.SignCD converted from seconds to milliseconds.
        Assert.Equal(AppConst.SignCD * 1000L, reminder.DelayMs);
        Assert.Equal(LanguageManager.Instance.GetText("2081"), reminder.Title);
        Assert.Equal(LanguageManager.Instance.GetText("2080"), reminder.Message);
        NotificationManager.CancelNotification(reminder.Id);
        Assert.Empty(AndroidNotifications.Scheduled);
        Assert.Empty(Play.Exceptions());
    }
}
