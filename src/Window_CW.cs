/*
 * Shows a modal dialog in either a single-button layout or a yes/no layout, sliding its scroll
 * panels open and shut with one reusable tween sequence. Each Show method writes the title and
 * content, then calls OpenCWOk or OpenCWYesNo, and only after that stores its callbacks, because
 * those two helpers reset both callbacks to null. A button press plays the sequence backwards.
 * Once it has fully rewound, the window closes and the stored yes or cancel callback runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

//alert confirm
public class Window_CW : WindowBase
{
    public Image m_Mask;
    public Text m_CWTitleText;
    public Text m_CWContent;
    public Text m_CWOKText;
    public Text m_CWYesText;
    public Text m_CWNoText;

    public RectTransform m_MaskTrans;
    public RectTransform m_ScroolTrans;
    public RectTransform m_ScroolLeft;
    public RectTransform m_ScroolRight;

    public GameObject m_CWYNGo;
    public GameObject m_CWOkGo;

    /// <summary>
    /// Built once in Init and reused: playing forward opens the panels and playing backwards closes
    /// them. Auto-kill is off, so the sequence survives reaching either end and can be replayed.
    /// </summary>
    private Sequence m_CWTweener;
    /// <summary>
    /// Run by Btn_CWYes after the closing animation; null means no action. OpenCWOk and OpenCWYesNo
    /// reset it, so every Show method assigns it after calling them.
    /// </summary>
    System.Action m_YesCallback;
    System.Action m_CancelCallback;

    public override void Init(WindowManager manager, WindowName name)
    {
        base.Init(manager, name);
        // When the UI scales to match screen height, the mask is stretched to the full screen size
        // so it covers the whole view.
        if (UIRoot.Instance.m_MatchHeight)
        {
            m_MaskTrans.sizeDelta = UIRoot.Instance.m_FullScreenSize;
        }
        // All three panels start at time 0 and move for 0.25 s: left to x -640, right to x 563.6
        // and the centre to x -322. The sequence is paused, so nothing moves until PlayForward.
        m_CWTweener = DOTween.Sequence().SetAutoKill(false).Append(m_ScroolLeft.DOAnchorPosX(-640, 0.25f,false))
            .Insert(0, m_ScroolRight.DOAnchorPosX(563.6f, 0.25f,false)).Insert(0, m_ScroolTrans.DOAnchorPosX(-322f, 0.25f, false)).Pause();
    }

    public override void Open()
    {
        base.Open();
        m_CWTweener.PlayForward();
    }

    public void Btn_CWYes()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);
        // Closing waits for the reverse animation to reach the start. The handler clears itself so
        // that a later rewind does not run this yes action again.
        m_CWTweener.OnRewind(() =>
        {
            Close();
            if (m_YesCallback != null)
            {
                m_YesCallback();
            }
            m_CWTweener.OnRewind(null);
        });
        m_CWTweener.PlayBackwards();
    }

    public void Btn_CWCancel()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);
        // Same flow as the yes button, but the cancel callback runs after Close.
        m_CWTweener.OnRewind(() =>
        {
            Close();
            if (m_CancelCallback != null)
            {
                m_CancelCallback();
            }
            m_CWTweener.OnRewind(null);
        });
        m_CWTweener.PlayBackwards();
    }

    private void OpenCWOk()
    {
        m_Mask.raycastTarget = true;
        m_CWOKText.SetText(TextID.Yes);
        m_CWOkGo.SetActive(true);
        m_CWYNGo.SetActive(false);
        m_CWTweener.PlayForward();
        // Cleared last so that a callback left over from an earlier dialog cannot fire; callers
        // set new callbacks after this call.
        m_YesCallback = m_CancelCallback = null;
    }
    private void OpenCWYesNo()
    {
        m_Mask.raycastTarget = true;
        m_CWYesText.SetText(TextID.Yes);
        m_CWNoText.SetText(TextID.Cancel);
        m_CWOkGo.SetActive(false);
        m_CWYNGo.SetActive(true);
        m_CWTweener.PlayForward();
        m_YesCallback = m_CancelCallback = null;
    }
    public void ShowCongratulation()
    {
        m_CWTitleText.SetText(TextID.CongratulationsTitle);
        m_CWContent.SetText(TextID.CongratulationsContent);
        OpenCWYesNo();
        m_YesCallback = CongratulationYesCallback;
        m_CancelCallback = CongratulationNoCallback;
    }

    void CongratulationYesCallback()
    {
        // Opens AppConst.LikeUrl, then takes the same path as the no button and returns to the
        // start.
        Application.OpenURL(AppConst.LikeUrl);
        CongratulationNoCallback();
    }
    void CongratulationNoCallback()
    {
        GameManager.Instance.BackToStart();
    }

    public void ShowAppraiseConfirm(int Num, System.Action AppraiseYesCallback)
    {
        m_CWTitleText.text = string.Empty;
        // The localized template's "[num]" placeholder is replaced with Num; for example, Num 3
        // puts "3" in its place.
        m_CWContent.text = LanguageManager.Instance.GetText("107").Replace("[num]", Num.ToString());
        OpenCWYesNo();
        m_YesCallback = AppraiseYesCallback;
    }

    public void ShowADConfirm(int Num, System.Action AdFinishCallback)
    {
        m_CWTitleText.SetText(TextID.TrappedTitle);
        m_CWContent.text = LanguageManager.Instance.GetText("114").Replace("[num]", Num.ToString());
        OpenCWYesNo();
        // Yes does not give the reward directly; it asks AdManager to show a rewarded ad and hands
        // AdFinishCallback on to it.
        m_YesCallback = () =>
        {
            Debug.LogFormat("=============ShowRewardAd_0=================");
            AdManager.Instance.ShowRewardAd(AdFinishCallback);
        };
    }

    public void ShowUseGoldConfirm(int ConsumeNum, Action YesCallback)
    {
        m_CWTitleText.text = string.Empty;
        m_CWContent.text = LanguageManager.Instance.GetText("115").Replace("[consume]", ConsumeNum.ToString());
        OpenCWYesNo();
        m_YesCallback = YesCallback;
        // Delegate combination: the caller's YesCallback runs first, then ConsumeNum gold is
        // deducted and the common window's gold label is refreshed. If YesCallback is null, only
        // the deduction runs. For example, 100 gold with ConsumeNum 30 leaves 70.
        m_YesCallback += () =>
        {
            GameDataManager.Instance.GoldCount -= ConsumeNum;
            WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common).RefreshGold();
        };
    }

    public void ShowSkipConfirm(int ConsumeNum, Action YesCallback)
    {
        m_CWTitleText.text = string.Empty;
        m_CWContent.text = LanguageManager.Instance.GetText("128").Replace("[consume]", ConsumeNum.ToString());
        OpenCWYesNo();
        // Set after OpenCWYesNo, which would otherwise overwrite this label with the default yes
        // text.
        m_CWYesText.SetText(TextID.BtnSkipPuzzles);
        m_YesCallback = YesCallback;
        m_YesCallback += () =>
        {
            GameDataManager.Instance.GoldCount -= ConsumeNum;
            WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common).RefreshGold();
        };
    }

    public void ShowRewardGold(int Num)
    {
        m_CWTitleText.SetText(TextID.CongratulationsTitle);
        m_CWContent.text = LanguageManager.Instance.GetText("126").Replace("[num]", Num.ToString());
        OpenCWOk();
    }

    public void ShowGoldNotEnough(System.Action CancelCallback=null)
    {
        m_CWTitleText.text = string.Empty;
        m_CWContent.text = LanguageManager.Instance.GetText("129").Replace("[num]", GameDataManager.Instance.GoldCount.ToString());
        OpenCWOk();
        // Single-button layout whose OK leads to the buy panel. Both callbacks and the OK label
        // are set after OpenCWOk, which clears the callbacks and writes the default label.
        m_YesCallback = GoldNotEnoughYesCallback;
        m_CancelCallback = CancelCallback;
        m_CWOKText.SetText(TextID.BtnBuyGold);
    }

    void GoldNotEnoughYesCallback()
    {
        Window_Tips tips = WindowManager.Instance.OpenWindow<Window_Tips>(WindowName.Window_Tips);
        tips.m_SelectionPanel.SetActive(false);
        tips.m_BuyPanel.SetActive(true);
    }

    public void ShowConnectionFailed()
    {
        m_CWTitleText.SetText(TextID.ConnectionFailTitle);
        m_CWContent.SetText(TextID.ConnectionFialContent);
        // The loading overlay is closed before the failure message appears.
        UIRoot.Instance.CloseLoading(false);
        OpenCWOk();
    }

    public void ShowUseMap(System.Action FinishCallBack)
    {
        m_CWTitleText.text = string.Empty;
        m_CWContent.text = LanguageManager.Instance.GetText("2071");
        OpenCWOk();
        // Both paths run the same FinishCallBack.
        m_YesCallback = FinishCallBack;
        m_CancelCallback = FinishCallBack;
    }

    public void ShowSkipFight(int ConsumeNum, Action YesCallback, Action CancelCallback)
    {
        m_CWTitleText.text = LanguageManager.Instance.GetText("2063");
        m_CWContent.text = LanguageManager.Instance.GetText("128").Replace("[consume]", ConsumeNum.ToString());
        OpenCWYesNo();
        // Turned off after OpenCWYesNo enabled it, so clicks outside the dialog reach what lies
        // behind the mask.
        m_Mask.raycastTarget = false;
        m_YesCallback = YesCallback;
        m_CancelCallback = CancelCallback;
        m_CWYesText.SetText(TextID.BtnSkipPuzzles);
        m_CWNoText.SetText(TextID.BtnRetry);
    }

    public void ShowUnLock(string ContentTextId, Action YesCallback = null)
    {
        m_CWTitleText.SetText(TextID.UnLockTitle);
        m_CWContent.text = LanguageManager.Instance.GetText(ContentTextId);
        OpenCWOk();
        // YesCallback may be null; OK then only closes the dialog.
        m_YesCallback = YesCallback;
    }

    public void ShowAdEnough()
    {
        m_CWTitleText.text = string.Empty;
        m_CWContent.SetText(TextID.AdLimited);
        OpenCWOk();
    }

    public void ShowAdNotReady()
    {
        m_CWTitleText.text = string.Empty;
        m_CWContent.SetText(TextID.NoAd);
        OpenCWOk();
    }
}
