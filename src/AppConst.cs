/*
 * Holds static configuration values shared across the game: resource folder prefixes, names for
 * locally stored data, ad timing and reward numbers, request addresses and ad identifiers. It
 * derives from MonoBehaviour but declares no instance members, so callers read every value through
 * the type and need no component instance.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class AppConst : MonoBehaviour
{
    #region 常量

    #region 路径常量

    /// <summary>
    /// Each path ends with a slash so a resource name can be appended directly: WindowPath plus a
    /// name gives "Prefabs/Windows/" followed by that name.
    /// </summary>
    public static readonly string WindowPath = "Prefabs/Windows/";

    public static readonly string MissionPath = "Prefabs/Missions/";

    public static readonly string BagPopPath = "Prefabs/BagPops/";

    public static readonly string ChacaterPath = "Prefabs/Chacaters/";

    public static readonly string TextsPath = "GameData/";

    public static readonly string SoundPath = "Sounds/";

    #endregion

    #region 本地存储文件名

    public static readonly string PurchaseFile = "Purchases";

    public static readonly string SettingFile = "Settings";

    public static readonly string MissionFile = "Missions";

    public static readonly string BagFile = "Bags";

    /// <summary>
    /// This name is separate from BagFile, so data stored under the two names is kept apart and
    /// neither overwrites the other.
    /// </summary>
    public static readonly string BagFile2 = "Bags2";

    public static readonly string LastSceneTag = "LastScene";

    #endregion

    #region 广告相关

    public static readonly int NormalAdCd = 180;

    public static readonly string UnityRewardPlaceId = "rewardedVideo";

    public static readonly int WatchAdReward = 1;

    public static readonly int SignCD = 7200;

    #endregion

    #region 请求地址

    public static readonly string AdUrlCN = "http://api.cn.gamestudio.example/littlegametime.php?gameid=73&time=true";

    public static readonly string AdUrl = "http://api.gamestudio.example/littlegametime.php?gameid=73&time=true";

    public static readonly string LikeUrl = "https://play.google.com/store/apps/details?id=com.gamestudio.room12.ggplay";

    /// <summary>
    /// This field has no readonly, unlike the fields around it, so any code can reassign it at
    /// runtime.
    /// </summary>
    public static string MoreGameUrl = "https://play.google.com/store/apps/developer?id=GameStudio";

    #endregion

    #region 广告ID常量

    public static readonly string UnityAdId = "YOUR_UNITY_GAME_ID";

    public static readonly string MobInterstitialId = "YOUR_ADMOB_INTERSTITIAL_ID";

    public static readonly string MobRewardId = "YOUR_ADMOB_REWARD_ID";

    public static readonly string VungleId = "YOUR_VUNGLE_APP_ID";

    /// <summary>
    /// readonly fixes only the array reference; its elements can still be overwritten.
    /// </summary>
    public static readonly string[] VungleAdIds = new string[] { "YOUR_VUNGLE_PLACEMENT_ID_1", "YOUR_VUNGLE_PLACEMENT_ID_2" };

    #endregion

    #endregion

}
