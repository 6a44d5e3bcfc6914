/*
 * Runs the settings window: a scroll opening animation, a sound toggle, language cycling, a way
 * back to the start, and a second panel for buying or restoring ad removal. Init builds the
 * opening tween, the sound button states, the label layout and the price once, and Open replays
 * the tween. ChargeSound applies the saved sound flag to the button and the music; OpenSettting
 * and Btn_Sound call it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class Window_Setting : WindowBase
{

    public Text m_TitleText;
    public Text m_LanguageText;
    public Text m_BackText;
    public Text m_RemoveAdText;
    public Text m_RemoveAdPrice;
    public Text m_RestoreText;

    public Image m_SoundImage;
    public Button m_SoundButton;
    public Sprite[] m_SoundOnSprites;
    public Sprite[] m_SoundOffSprites;
    private SpriteState m_SoundOnState;
    private SpriteState m_SoundOffState;

    public RectTransform m_LanguageBgTrans;
    public RectTransform m_BackStartBgTrans;
    public RectTransform m_RemoveAdBgTrans;
    public RectTransform m_RestoreBgTrans;

    public RectTransform m_ScroolTrans;
    public RectTransform m_ScroolLeft;
    public RectTransform m_ScroolRight;

    public GameObject m_BtnMoreGameGo;
    public GameObject m_BtnRemoveAdGo;
    public GameObject m_BtnRestoreGo;

    public GameObject m_SetttingGo;
    public GameObject m_AdRemoveGo;

    private Sequence m_OpenTweener;

    public override void Init(WindowManager manager, WindowName name)
    {
        base.Init(manager, name);

        // The three X moves all start at time 0 and last 0.25 s. Auto-kill is off and the sequence
        // is paused, so Open can restart it each time the window opens.
        m_OpenTweener = DOTween.Sequence().Append(m_ScroolLeft.DOAnchorPosX(-640,0.25f))
            .Insert(0,m_ScroolRight.DOAnchorPosX(563.6f,0.25f))
            .Insert(0,m_ScroolTrans.DOAnchorPosX(-322, 0.25f)).SetAutoKill(false).Pause();

        m_SoundOnState = new SpriteState();
        m_SoundOffState = new SpriteState();
        // Only the pressed sprite (index 1) goes into each state; ChargeSound sets index 0
        // directly on m_SoundImage.
        m_SoundOnState.pressedSprite = m_SoundOnSprites[1];
        m_SoundOffState.pressedSprite = m_SoundOffSprites[1];
        RefreshLanuageText();

        m_RemoveAdPrice.text = IAPManager.Instance.GetProdectPrice(ProductName.remove_ad.ToString());

    }

    public override void Open()
    {
        base.Open();

        m_OpenTweener.Restart(true);

        // The more-games button is shown only once the server time is known and ads are on.
        if (GameDataManager.Instance.ServerTime!=null&&GameDataManager.Instance.IsShowAd)
             m_BtnMoreGameGo.SetActive(true);
    }

    public void OpenSettting()
    {
        m_SetttingGo.SetActive(true);
        m_AdRemoveGo.SetActive(false);
        ChargeSound();
    }

    public void OpenAdRemove()
    {
        m_SetttingGo.SetActive(false);
        m_AdRemoveGo.SetActive(true);
        // Hides the purchase button once the BuyAd purchase is recorded.
        if (GameDataManager.Instance.GetPurchaseInfo("BuyAd") == true)
        {
            m_BtnRemoveAdGo.SetActive(false);
        }

    }

    public void RefreshLanuageText()
    {
        m_TitleText.SetText( TextID.Setting);
        m_LanguageText.SetText(TextID.Language);
        m_BackText.SetText(TextID.BackToStart);
        m_RemoveAdText.SetText(TextID.BtnRemoveAd);
        m_RestoreText.SetText(TextID.BtnRestorePurchase);

        // All four button backgrounds share one width, the restore label's width plus 10 but at
        // least 244, at a height of 54: a 300 label gives 310, and a 200 label gives 244.
        float width = Mathf.Max((m_RestoreText.preferredWidth + 10),244);
        m_LanguageBgTrans.sizeDelta = m_BackStartBgTrans.sizeDelta =
            m_RemoveAdBgTrans.sizeDelta = m_RestoreBgTrans.sizeDelta = new Vector2(width,54);
    }

    private void ChargeSound()
    {
        if (GameDataManager.Instance.IsOpenSound == true)
        {
            m_SoundImage.sprite = m_SoundOnSprites[0];
            m_SoundButton.spriteState = m_SoundOnState;
            GameDataManager.Instance.IsOpenSound = true;
            SoundManager.Instance.PlayBGM();

            int level = (int)MissionManager.Instance.m_MissionNow.m_MissionName;
            // Odd mission values below 12, that is 1 to 11, also start the rain sound.
            if (level % 2 == 1 && level < 12)
            {
                SoundManager.Instance.PlayRain();
            }
        }
        else
        {
            m_SoundImage.sprite = m_SoundOffSprites[0];
            m_SoundButton.spriteState = m_SoundOffState;
            GameDataManager.Instance.IsOpenSound = false;
            SoundManager.Instance.PauseBGM();
        }
    }

    public void Btn_ChangeLanguage(int Value)
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);

        // Cycles through languages 1 to 7 with wraparound: from 7 with +1, (7 + 1 + 6) % 7 + 1 =
        // 1; from 1 with -1, (1 - 1 + 6) % 7 + 1 = 7.
        GameDataManager.Instance.Language = (GameDataManager.Instance.Language + Value + 6) %7+1;
        // Once LanguageManager has switched, the callback relabels this window and Window_Common.
        LanguageManager.Instance.ChangeLanguage(() =>
        {
            RefreshLanuageText();

            WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common).RefreshLanguageText();
        });
    }

    public void Btn_BackToStart()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);

        Close();
        GameManager.Instance.BackToStart();
    }

    public void Btn_Like()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);

        Application.OpenURL(AppConst.LikeUrl);
    }

    public void Btn_MoreGame()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);

        WindowManager.Instance.OpenWindow<Window_MoreGame>(WindowName.Window_MoreGame);
    }

    public void Btn_Sound()
    {
        // Flips the saved flag first, then ChargeSound applies it to the icon and the music.
        if (GameDataManager.Instance.IsOpenSound == true)
        {
            GameDataManager.Instance.IsOpenSound = false;
        }
        else
        {
            GameDataManager.Instance.IsOpenSound = true;
        }

        ChargeSound();

        SoundManager.Instance.PlayEffect(SoundName.effect_button);
    }

    public void Btn_RemoveAdClick()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);

        m_SetttingGo.SetActive(false);
        m_AdRemoveGo.SetActive(true);
    }

    public void Btn_RemoveAd()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);

        IAPManager.Instance.BuyProduct(ProductName.remove_ad.ToString(),null,null);
    }

    public void Btn_RestorePurchase()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_button);

        IAPManager.Instance.RestoreTransaction();    
    }
}
