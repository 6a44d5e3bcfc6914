/*
 * Drives the hint shop window. Init loads the per-chapter hint costs and the product prices. Each
 * Open refreshes the labels, decides whether the discount and remove-ad offers show, and rebuilds
 * the pooled hint list for the current chapter. Clicking a hint either shows a picture already
 * bought or charges gold, then records the purchase under a per-chapter key. Gold comes from IAP
 * buttons, a capped rewarded ad or a one-time rating reward, and Window_Common's gold display is
 * refreshed afterwards. Init must run before Open, because Open and the item clicks read the cost
 * table and product names that Init fills.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Window_Tips : WindowBase
{
	public Image m_TipImage;
	public Sprite m_LockSprite;
	public Text m_FreeGoldText, m_FreeGoldText2, m_BuyGoldText;
	/// <summary>
	/// Indexed in ProductName order, the same order m_ProductName holds, so it needs at least one
	/// entry per product.
	/// </summary>
	public Text[] m_PriceTexts;
	/// <summary>
	/// Entry 0 gets the remove-ad label; every other entry gets the amount label for the product at
	/// the same index.
	/// </summary>
	public Text[] m_BuyNumTexts;
	public Text m_TimeText;
	public Text m_WatchAdText;
	public Text m_AppriseText;
	public RectTransform m_TipItemContent;
	public RectTransform m_TipPicContent;
	public GameObject m_DiscountPurchase;
	public GameObject m_RemoveAdPurchase;
	public GameObject m_SelectionPanel;
	public GameObject m_TipPanel;
	public GameObject m_BuyPanel;
	public GameObject m_AdSelectPanel;
	public GameObject m_TipItemPrefab;
	/// <summary>
	/// Reused across chapters: item i always shows tip i of the current chapter, and its click
	/// listener stays bound to i.
	/// </summary>
	private List<TipItem> m_TipItemPool = new List<TipItem>();
	private Window_Common m_WindowCommon;
	private TipConsume[] m_TipConsumeInfo;
	private AspectRatioFitter m_AspectRatioFitter;
	private string[] m_ProductName;
	/// <summary>
	/// Seconds left in the discount as of ServerTime, computed once and then offset by
	/// Time.realtimeSinceStartup; it stays null until the first Open that computes it.
	/// </summary>
	private float? m_TimeLeft;
	/// <summary>
	/// Zero-based chapter, one less than the value passed to EnterLevel; -1 until a chapter has
	/// been entered.
	/// </summary>
	private int m_LevelIndex = -1;
	private int m_NowLanguage = -1;
	public override void Init(WindowManager manager, WindowName name)
	{
		base.Init(manager, name);
		m_AspectRatioFitter = m_TipImage.GetComponent<AspectRatioFitter>();
		// Enum.GetNames returns names sorted by value, so the order here is remove_ad, jade_1,
		// promotion_jade, jade_2, jade_3.
		m_ProductName = Enum.GetNames(typeof(ProductName));
		TextAsset asset = AssetBundleManager.Instance.LoadAsset<TextAsset>(AssetBundleNames.gamedatas, "TipConsume");
		LanguageInfos infos = JsonUtility.FromJson<LanguageInfos>(asset.text);
		m_TipConsumeInfo = new TipConsume[infos.Infos.Length];
		for (int i = 0; i < infos.Infos.Length; i++)
		{
			TipConsume consume = new TipConsume();
			m_TipConsumeInfo[i] = consume;
			// Each row's third text is a ';'-separated cost list, so "5;10;20" gives tips 0 to 2
			// the costs 5, 10 and 20; an empty piece, such as one after a trailing ';', makes
			// int.Parse throw.
			string[] strs = infos.Infos[i].Texts[2].Split(';');
			consume.m_TipConsume = new int[strs.Length];
			for (int j = 0; j < strs.Length; j++)
			{
				consume.m_TipConsume[j] = int.Parse(strs[j]);
			}
		}
		m_WindowCommon = WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common);
		// Relies on m_ProductName having been filled above.
		RefreshPrice();
	}

	public override void Open()
	{
		if (m_NowLanguage != GameDataManager.Instance.Language)
		{
			// GetValues is sorted the same way as GetNames, so values[i] is the amount shown for
			// the product at index i, for example 15 for jade_1.
			int[] values = (int[])Enum.GetValues(typeof(ProductName));
			string textContent = LanguageManager.Instance.GetText(((int)TextID.PurchaseNumTip).ToString());
			// Starts at 1 because entry 0 is the remove-ad button, which gets its own label below.
			for (int i = 1; i < m_BuyNumTexts.Length; i++)
			{
				m_BuyNumTexts[i].text = textContent.Replace("[num]", values[i].ToString());
			}
			m_BuyNumTexts[0].SetText(TextID.BtnRemoveAd);
			m_FreeGoldText.SetText(TextID.BtnFreeGold);
			m_FreeGoldText2.SetText(TextID.BtnFreeGold);
			m_BuyGoldText.SetText(TextID.BtnBuyGold);
			m_WatchAdText.SetText(TextID.BtnWatchAd);
			m_AppriseText.SetText(TextID.BtnApprise);
		}

		// When SaveDiscountTime is false, the offer's active state is left as it was.
		if (GameDataManager.Instance.SaveDiscountTime)
		{
			if (GameDataManager.Instance.GetPurchaseInfo("BuyDiscount") || GameDataManager.Instance.ServerTime == null)
			{
				m_DiscountPurchase.SetActive(false);
			}
			else
			{
				if (m_TimeLeft == null)
				{
					// Eight hours in seconds minus the time elapsed since DiscountTime: if
					// DiscountTime is 1000 s before ServerTime, this gives 27800.
					m_TimeLeft = 60 * 60 * 8 - (int)(GameDataManager.Instance.ServerTime.Value - GameDataManager.Instance.DiscountTime);
				}
				// Subtracting the seconds since startup turns the cached value into the seconds
				// left now, matching the way Btn_WatchAd adds realtimeSinceStartup to ServerTime.
				if (m_TimeLeft - Time.realtimeSinceStartup < 0)
				{
					m_DiscountPurchase.SetActive(false);
				}
				else
				{
					m_DiscountPurchase.SetActive(true);
				}
			}
		}
		if (GameDataManager.Instance.GetPurchaseInfo("BuyAd"))
		{
			m_RemoveAdPurchase.SetActive(false);
		}
		int missionIndex = GameDataManager.Instance.GetMissionData("ScriptChapter", 1);
		if (m_LevelIndex != missionIndex)
		{
			EnterLevel(missionIndex);
		}
		// Every Open starts on the selection view, with the tip, buy and ad-choice panels hidden.
		m_TipPanel.SetActive(false);
		m_BuyPanel.SetActive(false);
		m_AdSelectPanel.SetActive(false);
		m_SelectionPanel.SetActive(true);
		// Hidden while this window is open; Close shows it again.
		WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common).m_TaiChiGo.SetActive(false);
		base.Open();
	}

	public override void Close()
	{
		base.Close();
		WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common).m_TaiChiGo.SetActive(true);
		// Closing during a Mission7 fight hands control back to the fight by showing its failed
		// panel.
		if (MissionManager.Instance.m_MissionNow.m_MissionName == MissionName.Mission7)
		{
			Mission7 mission7 = (Mission7)MissionManager.Instance.m_MissionNow;
			if (mission7.m_IsFight)
			{
				mission7.m_PanelFight.ShowFaildPanel();
			}
		}
	}

	void FixedUpdate()
	{
		if (m_DiscountPurchase.activeInHierarchy)
		{
			// For example, 27000 s left formats as 07:30:00; hh is the hours component of the
			// TimeSpan.
			int seconds = (int)(m_TimeLeft - Time.realtimeSinceStartup);
			if (seconds > 0)
			{
				TimeSpan timeSpan = new TimeSpan(0, 0, 0, seconds);
				m_TimeText.text = string.Format("{0:hh\\:mm\\:ss}", timeSpan);
			}
			else
			{
				m_DiscountPurchase.SetActive(false);
			}
		}
	}

	public void RefreshPrice()
	{
		for (int i = 0; i < m_ProductName.Length; i++)
		{
			m_PriceTexts[i].text = IAPManager.Instance.GetProdectPrice(m_ProductName[i]);
		}
	}

	private void EnterLevel(int index)
	{
		// index is one-based: sprite names use index, while purchase keys use index - 1, so
		// chapter 2, tip 0 loads "Level2Cover0" but checks "Level1Tip0".
		m_LevelIndex = index - 1;
		// Scrolls the list back to its start for the new chapter.
		m_TipItemContent.anchoredPosition = Vector2.zero;
		int i = 0;
		// If the pool is too small, every pooled item is reused and the rest are instantiated;
		// otherwise the first items are refilled and the surplus is hidden.
		if (m_TipConsumeInfo[m_LevelIndex].m_TipConsume.Length > m_TipItemPool.Count)
		{
			for (; i < m_TipItemPool.Count; i++)
			{
				Sprite tipSprite = AssetBundleManager.Instance.LoadAsset<Sprite>(AssetBundleNames.textures, "Level" + index + "Cover" + i);
				// Bought tips get the InitTip overload without a cost; unbought tips are given
				// their gold cost.
				if (GameDataManager.Instance.GetPurchaseInfo("Level" + m_LevelIndex + "Tip" + i))
				{
					m_TipItemPool[i].InitTip(tipSprite);
				}
				else
				{
					m_TipItemPool[i].InitTip(tipSprite, m_TipConsumeInfo[m_LevelIndex].m_TipConsume[i]);
				}
			}
			for (; i < m_TipConsumeInfo[m_LevelIndex].m_TipConsume.Length; i++)
			{
				Sprite tipSprite = AssetBundleManager.Instance.LoadAsset<Sprite>(AssetBundleNames.textures, "Level" + index + "Cover" + i);
				TipItem item = Instantiate(m_TipItemPrefab).GetComponent<TipItem>();
				// Passing false keeps the prefab's local layout instead of preserving its world
				// position.
				item.transform.SetParent(m_TipItemContent, false);
				if (GameDataManager.Instance.GetPurchaseInfo("Level" + m_LevelIndex + "Tip" + i))
				{
					item.InitTip(tipSprite);
				}
				else
				{
					item.InitTip(tipSprite, m_TipConsumeInfo[m_LevelIndex].m_TipConsume[i]);
				}
				// Copies i so each listener keeps its own index, since every closure would
				// otherwise share the single loop variable.
				int tipIndex = i;
				item.m_Button.onClick.AddListener(delegate { Btn_ItemClick(tipIndex); });
				m_TipItemPool.Add(item);
			}
		}
		else
		{
			for (; i < m_TipConsumeInfo[m_LevelIndex].m_TipConsume.Length; i++)
			{
				Sprite tipSprite = AssetBundleManager.Instance.LoadAsset<Sprite>(AssetBundleNames.textures, "Level" + index + "Cover" + i);
				if (GameDataManager.Instance.GetPurchaseInfo("Level" + m_LevelIndex + "Tip" + i))
				{
					m_TipItemPool[i].InitTip(tipSprite);
				}
				else
				{
					m_TipItemPool[i].InitTip(tipSprite, m_TipConsumeInfo[m_LevelIndex].m_TipConsume[i]);
				}
			}
			for (; i < m_TipItemPool.Count; i++)
			{
				m_TipItemPool[i].gameObject.SetActive(false);
			}
		}
	}

	public void OpenTip(int index)
	{
		// The chapter part of the name is one-based, hence m_LevelIndex + 1.
		Sprite tip = AssetBundleManager.Instance.LoadAsset<Sprite>(AssetBundleNames.textures, "Level" + (m_LevelIndex + 1) + "Tip" + index);
		m_TipImage.sprite = tip;
		// Keeps the picture's proportions; for example, a 1080x1920 texture rect gives 0.5625.
		m_AspectRatioFitter.aspectRatio = tip.textureRect.width / tip.textureRect.height;
		m_TipPicContent.anchoredPosition = Vector2.zero;
		m_SelectionPanel.SetActive(false);
		m_TipPanel.SetActive(true);
	}

	public void Btn_FreeGold()
	{
		// The watch-ad-or-rate choice appears only when the server time is known, ads are enabled
		// and the app has not been rated yet; otherwise the click goes straight to the ad.
		if (GameDataManager.Instance.ServerTime != null && GameDataManager.Instance.IsShowAd && !GameDataManager.Instance.IsApprise)
		{
			SoundManager.Instance.PlayEffect(SoundName.effect_button);
			m_AdSelectPanel.SetActive(true);
		}
		else
		{
			Btn_WatchAd();
		}
	}

	public void Btn_WatchAd()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_button);
		// At 20 or more counted views, the limit message is shown instead of an ad.
		if (GameDataManager.Instance.WatchAdCount >= 20)
		{
			WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowAdEnough();
		}
		else
		{
			WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowADConfirm(AppConst.WatchAdReward, delegate
			{
				GameDataManager.Instance.GoldCount += AppConst.WatchAdReward;
				WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common).RefreshGold();
				WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowRewardGold(AppConst.WatchAdReward);
				// The first counted view stamps LastWatchAdTime as server time plus seconds since
				// startup, when the server time is known.
				if (GameDataManager.Instance.WatchAdCount == 0 && GameDataManager.Instance.ServerTime != null)
				{
					GameDataManager.Instance.LastWatchAdTime = (long)GameDataManager.Instance.ServerTime + (int)Time.realtimeSinceStartup;
				}
				GameDataManager.Instance.WatchAdCount++;
			});
		}
	}

	public void Btn_Apprise()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_button);
		// The confirm callback grants 3 gold and sets IsApprise, which stops Btn_FreeGold from
		// offering this choice again.
		WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowAppraiseConfirm(3, delegate
		{
			GameDataManager.Instance.GoldCount += 3;
			GameDataManager.Instance.IsApprise = true;
			Application.OpenURL(AppConst.LikeUrl);
			WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowRewardGold(3);
			WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common).RefreshGold();
			m_AdSelectPanel.SetActive(false);
		});
	}

	public void Btn_CloseAdSelect()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_button);
		m_AdSelectPanel.SetActive(false);
	}

	public void Btn_OpenBuy()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_button);
		m_SelectionPanel.SetActive(false);
		m_BuyPanel.SetActive(true);
	}

	public void Btn_CloseBuy()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_button);
		m_SelectionPanel.SetActive(true);
		m_BuyPanel.SetActive(false);
		// During a Mission7 fight, leaving the buy panel closes the whole window, and Close then
		// shows the fight's failed panel.
		if (MissionManager.Instance.m_MissionNow.m_MissionName == MissionName.Mission7)
		{
			Mission7 mission7 = (Mission7)MissionManager.Instance.m_MissionNow;
			if (mission7.m_IsFight)
				Close();
		}
	}

	public void Btn_CloseTip()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_button);
		m_TipPanel.SetActive(false);
		m_SelectionPanel.SetActive(true);
	}

	public void Btn_BuyGold(int index)
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_button);
		// index follows ProductName order, as m_PriceTexts does; both callbacks passed here are
		// null.
		IAPManager.Instance.BuyProduct(m_ProductName[index], null, null);
	}

	public void Btn_RemoveAd()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_button);
		WindowManager.Instance.OpenWindow<Window_Setting>(WindowName.Window_Setting).OpenAdRemove();
	}

	public void Btn_ItemClick(int index)
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_button);
		// When no chapter has been entered yet, the clicked index is treated as a chapter number.
		if (m_LevelIndex == -1)
		{
			EnterLevel(index);
		}
		else if (GameDataManager.Instance.GetPurchaseInfo("Level" + m_LevelIndex + "Tip" + index))
		{
			OpenTip(index);
		}
		else
		{
			// ChargeGoldUse receives the cost of tip index; the callback it gets saves the
			// purchase key, opens the tip, and hides that item's price and gold background.
			GameDataManager.Instance.ChargeGoldUse(m_TipConsumeInfo[m_LevelIndex].m_TipConsume[index], delegate
			{
				GameDataManager.Instance.SavePurchaseInfo("Level" + m_LevelIndex + "Tip" + index);
				OpenTip(index);
				m_TipItemPool[index].m_ConsumeText.enabled = m_TipItemPool[index].m_GoldBg.enabled = false;
			});
		}
	}
}
