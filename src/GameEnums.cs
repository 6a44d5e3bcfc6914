/*
 * Shared enums for products, item kinds, sounds, sprite and text IDs, and window names.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;


/// <summary>
/// Sorted by value, the declaration order fixes the indices of Window_Tips's price and button
/// arrays, and each value is the amount shown in its buy label; changing either one changes what
/// players see.
/// </summary>
public enum ProductName
{
	remove_ad = 0,
	jade_1 = 15,
	promotion_jade = 30,
	jade_2 = 35,
	jade_3 = 60,
}
public enum ItemType
{
	Normal,
	BagPop,
	Tip,
	Combi,
	Split
}

/// <summary>
/// Passed to SoundManager.PlayEffect; Window_Tips always uses effect_button.
/// </summary>
public enum SoundName
{
	bgm_dreamscene,
	bgm_endmemory,
	bgm_fight,
	bgm_mainmenu,
	bgm_normalmemory,
	bgm_rain,
	bgm_realscene,
	bgm_stardream,
	effect_attack,
	effect_beaddown,
	effect_beattacked,
	effect_bird,
	effect_book,
	effect_bowshot,
	effect_button,
	effect_change,
	effect_chicken,
	effect_chickenpeck,
	effect_chiselwall,
	effect_cleanleave,
	effect_cutbamboo,
	effect_cutrope,
	effect_fire,
	effect_firework,
	effect_fish,
	effect_flash,
	effect_foot,
	effect_ghost,
	effect_hummer,
	effect_kneeldown,
	effect_mandown,
	effect_mill,
	effect_millyan,
	effect_movechess,
	effect_opencurtain,
	effect_opendoor,
	effect_opendraw,
	effect_pickup,
	effect_playshadow,
	effect_qin0,
	effect_qin1,
	effect_qin2,
	effect_qin3,
	effect_qin4,
	effect_qin5,
	effect_qin6,
	effect_shavel,
	effect_sworddown,
	effect_textile,
	effect_wain,
	effect_washhand,
	effect_water
}

/// <summary>
/// Values are set explicitly, so inserting a member does not shift the others.
/// </summary>
public enum SpriteTextId
{
	Start = 0,
	Extra = 1,
	Ch1 = 2,
	Ch2 = 3,
	Ch3 = 4,
	Ch4 = 5,
	Ch5 = 6,
	Ch6 = 7,
	Meet = 8,//相遇
	Book = 9,//书
}

/// <summary>
/// The numbers act as lookup keys: Window_Tips passes ((int)TextID.PurchaseNumTip).ToString() to
/// LanguageManager.GetText, so renumbering a member changes which text it gets.
/// </summary>
public enum TextID
{
	BtnStart = 100,
	BtnRestorePurchase = 101,
	Levels = 102,
	RestorePurchaseSuccess = 103,
	RestorePurchaseFailed = 104,
	BtnRemoveAd = 105,
	BackToStartConfirm = 106,
	Appraise = 107,
	Yes = 108,
	Cancel = 109,
	TrappedTitle = 110,
	PurchaseNumTip = 111,
	PurchaseSuccess = 112,
	PurchaseFailed = 113,
	TrappedContent = 114,
	ConfirmUseTip = 115,
	BtnFreeTip = 116,
	BtnFullTip = 117,
	CongratulationsTitle = 118,
	CongratulationsContent = 119,
	BtnBuyMissionNowTip = 120,
	BtnBuyAllMissionTip = 121,
	AdLimited = 122,
	NoAd = 123,
	WaitAd = 124,
	AdReady = 125,
	RewardGold = 126,
	BtnSkipPuzzles = 127,
	IsSkipPuzzles = 128,
	GoldNotEnough = 129,
	BtnWatchAd = 130,
	BtnBuyGold = 131,
	Language = 132,
	Setting = 133,
	BackToStart = 134,
	BtnFreeGold = 135,
	BtnGetGold = 136,
	BtnRetry = 137,
	UnLockTitle = 138,
	BtnApprise = 139,
	ConnectionFailTitle = 140, 
	ConnectionFialContent = 141, 
	BtnReset=142, 
	FightAgain=143,
	End1=144,End2=145, End3 = 146,
	MainRoom=200,ForeGround=201,SideGround=202,ClanHall=203,MainHall=204,PaintingRoom=205 ,
}

/// <summary>
/// Window_Tips looks up windows by these names through WindowManager.GetWindow and OpenWindow.
/// </summary>
public enum WindowName
{
	Window_Start,
	Window_Common,
	Window_Bag,
	Window_Chat,
	Window_Tips,
	Window_CW,
	Window_Map,
	Window_Setting,
	Window_MoreGame,
	Window_Mail,
	Window_EndSelect
}
