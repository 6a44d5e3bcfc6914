/*
 * Runs a fishing popup around the m_FlashTrans piece. Using the M8Fish item saves M8Fishing as 1
 * and lowers the piece. After 3 or 4 s the piece starts shaking and its trigger is enabled.
 * Clicking while it shakes stops the shake, raises the piece and reveals the pool box.
 * Btn_GetPoolBox collects the box and resets M8Fishing to 0. Init reads that flag to restore the
 * shaking state, and m_IsFlashing links Init to Btn_Flash.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Pop8_Pool : PopBase
{
    public Image m_FlashTrigger;//帽子
    public Image m_PoolBoxImage;//釣魚用具的魚缸物件
    public RectTransform m_FlashTrans;//11-10釣魚用具帽子的RectTransform
    private bool m_IsFlashing;//設定是否絞痛發亮
	private Window_Bag m_Bag;
	
    public override void Init(params string[] paramters)
    {
		
		base.Init(paramters);
		m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);

        // If the popup reopens mid-fishing, the piece starts at -90 and shakes at once, with no
        // wait.
        if (GameDataManager.Instance.GetOpreationData("M8Fishing"))//釣魚中
        {
            m_IsFlashing = true;//發亮
            m_FlashTrans.anchoredPosition = new Vector2(m_FlashTrans.anchoredPosition.x, -90f);//帽子的RecTransform
            m_FlashTrans.DOShakeRotation(1f, 3f, 50, 90, true).SetLoops(-1).SetEase(Ease.Linear);//帽子釣魚時的亮度
        }

    }

    public void Btn_Flash()//果凍按鈕
    {
        // This is the shaking state. The piece stops and moves to -175, and the box becomes
        // clickable only after that move completes.
        if (m_IsFlashing)//為果凍狀態
        {
			m_IsFlashing = false;
            m_FlashTrans.DOKill();//果凍停止
            m_FlashTrans.DOAnchorPosY(-175, 1).OnComplete(() =>
            {
                m_PoolBoxImage.raycastTarget = true;//再按一次魚缸
            });
            m_PoolBoxImage.Show();//顯示魚缸
        }
        else if (m_Bag.IsSelect("M8Fish"))//為魚缸時按鈕
        {
            // Fishing cannot start a second time while M8Fishing is saved.
            if (GameDataManager.Instance.GetOpreationData("M8Fishing"))
            {
                return;
            }
			
            SoundManager.Instance.PlayEffect(SoundName.effect_fish);//魚的聲音

            // The flag is saved before the delay, so a popup reopened during the wait restores the
            // shaking state through Init.
            GameDataManager.Instance.SaveMissionData("M8Fishing", 1);
			m_Bag.UseItem(true);	//用具道具刪除
			m_FlashTrigger.raycastTarget = false; //按鈕失效
			m_IsFlashing = true;//果凍發光

			// With int arguments, Random.Range(3, 5) returns 3 or 4, so the pause is 3 or 4
			// seconds.
			DOTween.Sequence().Append(m_FlashTrans.DOAnchorPosY(-90, 0.5f))	//起始果凍的位置
				.AppendInterval(Random.Range(3, 5)).AppendCallback(() => //果凍的停留時間
				{
					m_FlashTrans.DOShakeRotation(1f, 3f, 50, 90, true).SetLoops(-1).SetEase(Ease.Linear); //果凍的亮度
					m_FlashTrigger.raycastTarget = true;	//釣魚的按鈕開啟
				});
        }
    }

    public void Btn_GetPoolBox()//取得物品
    {
        ItemInfo itemInfo;
        if (GameDataManager.Instance.GetItemInfo("M8PoolBox", out itemInfo))
        {
            m_Bag.GetItem(itemInfo, true, true);
            GameDataManager.Instance.SaveOperationData("GetM8PoolBox");
            // Resetting the flag to 0 stops Init from restoring the shaking state later.
            GameDataManager.Instance.SaveMissionData("M8Fishing", 0);

            // The M8Fish item is handed back unless GetM3PoolBox has been saved.
            if (!GameDataManager.Instance.GetOpreationData("GetM3PoolBox"))
            {
                GameDataManager.Instance.GetItemInfo("M8Fish", out itemInfo);//魚本身的item物件
                m_Bag.GetItem(itemInfo, true, true);
            }

			// The box is reparented while keeping its world position, so it stays put when
			// m_FlashTrans drops to -350.
			m_PoolBoxImage.rectTransform.SetParent(m_FlashTrans.parent, true);//產生魚缸的位置
            m_PoolBoxImage.Hide(false);//隱藏魚缸
            m_FlashTrans.DOAnchorPosY(-350, 0.5f);
        }
    }
}
