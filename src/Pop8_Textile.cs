/*
 * Runs a loom popup in two stages. Btn_FixTextile needs the M4Hummer item and consumes it. It
 * saves FixM8Textile, rotates the shelf level, fades in the wood and makes the wheel clickable.
 * Btn_StarUpTextile spins the wheel, stretches the string and saves StarUpM8Textile. Init restores
 * either stage from those flags without any animation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Pop8_Textile : PopBase
{
    public Image m_FloatingTrigger;
    public Image m_FixTrigger;
    public Image m_FixWoodImage;
    public Image m_WoodCircleImage;
    public RectTransform m_ShelfRightTrans;
    public RectTransform m_StringTipTrans;
   

    public override void Init(params string[] paramters)
    {
        base.Init(paramters);
        if (GameDataManager.Instance.GetOpreationData("FixM8Textile"))
        {
            // Both triggers are switched off so the repair cannot happen again.
            m_FixTrigger.raycastTarget = m_FloatingTrigger.raycastTarget = false;
            m_ShelfRightTrans.rotation = Quaternion.identity;
            m_FixWoodImage.Visiable();
            // Once started, the string shows at full scale. Otherwise the wheel is left clickable.
            if (GameDataManager.Instance.GetOpreationData("StarUpM8Textile"))
            {
                m_StringTipTrans.localScale = Vector3.one;
            }
            else
            {
                m_WoodCircleImage.raycastTarget = true;
            }
        }
    }

    public void Btn_FixTextile()
    {
        Window_Bag bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        if (bag.IsSelect("M4Hummer"))
        {
            bag.UseItem(true);
            m_FixTrigger.raycastTarget = m_FloatingTrigger.raycastTarget = false;
            GameDataManager.Instance.SaveOperationData("FixM8Textile");
            m_ShelfRightTrans.DORotate(Vector3.zero, 0.5f).OnComplete(() =>
            {
                m_FixWoodImage.DOFade(1, 0.5f);
                m_WoodCircleImage.raycastTarget = true;
            });
            SoundManager.Instance.PlayEffect(SoundName.effect_hummer);
        }
        else
        {
            // Any other selection, or none, shows floating text "2028".
            WindowManager.Instance.OpenWindow<Window_Common>(WindowName.Window_Common).ShowFloatingText("2028");
        }
    }

    public void Btn_StarUpTextile()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_textile);
        // The wheel is disabled first, so a second click cannot replay the spin.
        m_WoodCircleImage.raycastTarget = false;
        // A -360 turn with FastBeyond360 makes one full turn, and two loops give two turns over 2
        // s. The string starts scaling after 1 s and takes 1 s, so it ends with the second turn.
        m_WoodCircleImage.rectTransform.DORotate(new Vector3(0, 0, -360), 1, RotateMode.FastBeyond360).SetLoops(2, LoopType.Restart).SetEase(Ease.Linear);
        m_StringTipTrans.DOScaleX(1, 1).SetDelay(1);
        GameDataManager.Instance.SaveOperationData("StarUpM8Textile");
    }
}
