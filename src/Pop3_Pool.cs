/*
 * Handles a pool popup with three interactions, each driven by the item selected in the bag and
 * saved as a flag: pulling the lotus leaf with the broom hook, fishing with M8Fish, and feeding
 * with M11FishFood. Init rebuilds the visible state from those flags. m_IsFlashing marks that
 * m_FlashTrans is shaking and waiting to be clicked, and Btn_Flash checks that first.
 * Btn_GetPoolBox is the final step, which gives the box and sends m_FlashTrans out of view.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Pop3_Pool : PopBase
{
    public Image[] m_FishImages;

    public Image m_FishFoodImage;

    public Image m_WaterBallImage;

    public Image m_LotusLeafImage;

    public Image m_BroomHookImage;

    public Image m_FlashTrigger;

    public Image m_PoolBoxImage;

    public RectTransform m_FlashTrans;

    private Window_Bag m_Bag;

    private bool m_IsFlashing;

    public override void Init(params string[] paramters)
    {
        base.Init(paramters);
        this.m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        if (GameDataManager.Instance.GetOpreationData("PullM3LotusLeaf"))
        {
            // Places the leaf where the hook animation leaves it, and hides it once its item has
            // already been taken.
            this.m_LotusLeafImage.rectTransform.anchoredPosition = new Vector2(-147f, -110f);
            if (GameDataManager.Instance.GetOpreationData("GetM3BlackChess"))
            {
                this.m_LotusLeafImage.InVisiable(false);
            }
        }
        if (GameDataManager.Instance.GetOpreationData("M3FishFood"))
        {
            foreach (Image image in this.m_FishImages)
            {
                image.Visiable();
            }
            this.m_FishFoodImage.Visiable();
            this.m_WaterBallImage.Visiable(true);
        }
        // Fishing has started but the box hasn't been collected yet, so the shaking, clickable
        // state is restored directly at the lowered position.
        if (GameDataManager.Instance.GetOpreationData("M3Fishing") && !GameDataManager.Instance.GetOpreationData("GetM3PoolBox"))
        {
            this.m_IsFlashing = true;
            this.m_FlashTrans.anchoredPosition = new Vector2(this.m_FlashTrans.anchoredPosition.x, -90f);
            this.m_FlashTrans.DOShakeRotation(1f, 3f, 50, 90f, true).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
        }
    }

    public void Btn_LotusLeafClick()
    {
        if (GameDataManager.Instance.GetOpreationData("PullM3LotusLeaf"))
        {
            ItemInfo itemInfo;
            if (GameDataManager.Instance.GetItemInfo("M3BlackChess", out itemInfo))
            {
                // A leaf that was already pulled hands out M3BlackChess. If no item info is found,
                // floating text 2053 is shown instead.
                this.m_Bag.GetItem(itemInfo, true, true);
                GameDataManager.Instance.SaveOperationData("GetM3BlackChess");
                this.m_LotusLeafImage.Hide(false);
                return;
            }
            WindowManager.Instance.OpenWindow<Window_Common>(WindowName.Window_Common).ShowFloatingText("2053");
            return;
        }
        else if (this.m_Bag.IsSelect("M3BroomHook"))
        {
            this.m_Bag.UseItem(true);
            GameDataManager.Instance.SaveOperationData("PullM3LotusLeaf");
            // The leaf can't be clicked during the two second hook animation, which prevents
            // taking the item before the leaf has been lifted.
            this.m_LotusLeafImage.raycastTarget = false;
            this.m_BroomHookImage.rectTransform.DOAnchorPosY(-90f, 1f, false).OnComplete(delegate
            {
                // Passing true keeps the leaf's screen position while it becomes a child of the
                // hook, so it rides up with the hook on the second tween.
                this.m_LotusLeafImage.rectTransform.SetParent(this.m_BroomHookImage.rectTransform, true);
                this.m_BroomHookImage.rectTransform.DOAnchorPosY(-238f, 1f, false).OnComplete(delegate
                {
                    this.m_BroomHookImage.Hide();
                    this.m_LotusLeafImage.raycastTarget = true;
                });
            });
        }
    }

    public void Btn_Flash()
    {
        if (this.m_IsFlashing)
        {
            // The shake is killed before lowering to -175, and the box only accepts clicks once
            // that move has completed.
            this.m_IsFlashing = false;
            this.m_FlashTrans.DOKill(false);
            this.m_FlashTrans.DOAnchorPosY(-175f, 1f, false).OnComplete(delegate
            {
                this.m_PoolBoxImage.raycastTarget = true;
            });
            this.m_PoolBoxImage.Show();
        }
        else if (this.m_Bag.IsSelect("M8Fish"))
        {
            if (GameDataManager.Instance.GetOpreationData("M3Fishing"))
            {
                // Fishing can only start once, and a second attempt leaves the selected M8Fish
                // unused.
                return;
            }
            SoundManager.Instance.PlayEffect(SoundName.effect_fish);
            GameDataManager.Instance.SaveMissionData("M3Fishing", 1);
            this.m_Bag.UseItem(true);
            this.m_FlashTrigger.raycastTarget = false;
            this.m_IsFlashing = true;
            // The trigger stays unclickable for the 0.5 second drop plus a 3 or 4 second wait.
            // Only then does the looping shake start and clicks route to the first branch.
            DOTween.Sequence().Append(this.m_FlashTrans.DOAnchorPosY(-90f, 0.5f, false)).AppendInterval(Random.Range(3, 5)).AppendCallback(delegate
            {
                this.m_FlashTrans.DOShakeRotation(1f, 3f, 50, 90f, true).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
                this.m_FlashTrigger.raycastTarget = true;
            });
        }
        else if (this.m_Bag.IsSelect("M11FishFood"))
        {
            GameDataManager.Instance.SaveOperationData("M3FishFood");
            this.m_Bag.UseItem(true);
            // Show returns a tween, and the fish and the water ball appear only after the food
            // image has finished showing.
            this.m_FishFoodImage.Show().OnComplete(delegate
            {
                foreach (Image image in this.m_FishImages)
                {
                    image.Show();
                }
                this.m_WaterBallImage.Show(true);
            });
        }
    }

    public void Btn_GetPoolBox()
    {
        ItemInfo itemInfo;
        if (GameDataManager.Instance.GetItemInfo("M3PoolBox", out itemInfo))
        {
            GameDataManager.Instance.SaveOperationData("GetM3PoolBox");
            this.m_Bag.GetItem(itemInfo, true, true);
            if (!GameDataManager.Instance.GetOpreationData("GetM8PoolBox"))
            {
                // The return value is ignored, so the M8Fish item is handed back unless
                // GetM8PoolBox is saved.
                GameDataManager.Instance.GetItemInfo("M8Fish", out itemInfo);
                this.m_Bag.GetItem(itemInfo, true, true);
            }
            // The box is moved under m_FlashTrans's parent, keeping its screen position, before
            // m_FlashTrans is sent down to -350.
            this.m_PoolBoxImage.rectTransform.SetParent(this.m_FlashTrans.parent, true);
            this.m_PoolBoxImage.Hide(false);
            this.m_FlashTrans.DOAnchorPosY(-350f, 0.5f, false);
        }
    }
}
