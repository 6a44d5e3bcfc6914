/*
 * Runs the mortar-and-pestle popup, where the bag's medicine item is ground into an ointment that
 * can then be collected. Init reads the two saved flags "SetM13Medicine" and "GetM13Ointment" to
 * decide whether a finished, uncollected ointment should be shown again. Btn_SetMedicine spends
 * the selected medicine, saves the first flag and plays the grinding tween. Btn_GetOintmentImage
 * is only reachable once that tween has made the ointment clickable, and it saves the second flag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class M13Pestle : BagPopBase
{
    public Image m_MedicineImage;
    public Image m_OintmentImage;
    public RectTransform m_PestleTrans;
    private Window_Bag m_Bag;

    public override void Init(params string[] paramter)
    {
        base.Init(paramter);
        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        // The ointment is restored only in the state between the two steps: medicine already
        // placed but ointment not yet taken.
        if (!GameDataManager.Instance.GetOpreationData("GetM13Ointment") && GameDataManager.Instance.GetOpreationData("SetM13Medicine"))
        {
            m_OintmentImage.Visiable(true);
        }
    }

    public void Btn_SetMedicine()
    {
        if (m_Bag.IsSelect("M13Medicine"))
        {
            m_Bag.UseItem(true);
            GameDataManager.Instance.SaveOperationData("SetM13Medicine");
            SoundManager.Instance.PlayEffect(SoundName.effect_mill);
            // Each pass lasts 1 s: the pestle slides to x 0 while bobbing to y 50 and back, then
            // slides to x 70 while bobbing to y 80 and back, and at 0.5 s the medicine is swapped
            // for the ointment; two Restart loops make 2 s in all.
            DOTween.Sequence().Append(m_PestleTrans.DOAnchorPosX(0, 0.5f)).Insert(0, m_MedicineImage.DOFade(1, 0.1f)).Insert(0, m_PestleTrans.DOAnchorPosY(50, 0.25f).SetLoops(2, LoopType.Yoyo))
                .Append(m_PestleTrans.DOAnchorPosX(70, 0.5f)).Insert(0.5f, m_PestleTrans.DOAnchorPosY(80, 0.25f).SetLoops(2, LoopType.Yoyo)).InsertCallback(0.5f, new TweenCallback(() => 
                {
                    m_MedicineImage.Hide();
                    m_OintmentImage.Show();
                })).SetLoops(2, LoopType.Restart).OnComplete(() => { m_OintmentImage.raycastTarget = true;});
        }
    }

    public void Btn_GetOintmentImage()
    {
        // Nothing changes unless the item info for "M13Ointment" is found.
        if(GameDataManager.Instance.GetItemInfo("M13Ointment",out ItemInfo info))
        {
            GameDataManager.Instance.SaveOperationData("GetM13Ointment");
            m_Bag.GetItem(info, true, true);
            m_OintmentImage.Hide(false);
            m_IsDelete = true;
        }
    }
}
