/*
 * Runs the persistent in-game overlay: looping background animations, a tap ripple, the mission
 * name label, the gold counter, a full-screen black fade with an optional title, a timed floating
 * message, and buttons for tips, settings and the map. Init creates every tween paused with
 * auto-kill off, so Open and Close only resume or pause them through DOPlay and DOPause on their
 * targets. The black screen uses one fade tween parked at its end: rewinding it shows the black
 * screen, and completing or restarting it hides the screen. The three window buttons do nothing
 * while GameDataManager reports m_IsEndTime.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class Window_Common : WindowBase
{
    public Image m_ScreenImage;
    public Image m_MissionNameBg;
    public Image m_LaternLight;
    public Image m_MapTrigger;
    public Image m_TitleImage;
    public Text m_TitleText;
    public Text m_MissionNameText;
    public Text m_FloatingText;
    public Text m_GoldText;

    public RectTransform m_BackTrans;
    public RectTransform m_ShadowTrans;
    public RectTransform m_TaiChiTrans;
    public RectTransform m_LaternTrans;
    RectTransform m_MissionNameTrans;
    public RectTransform m_ClickEffectTrans;
    RectTransform m_FloatingTrans;

    public GameObject m_TaiChiGo;
    public GameObject m_FloatingGo;

    /// <summary>
    /// Scale-up and fade of the click ripple, restarted for each tap on empty space.
    /// </summary>
    Sequence m_ClickTweener;

    public override void Init(WindowManager manager, WindowName name)
    {
        base.Init(manager, name);
        m_MissionNameTrans = m_MissionNameBg.rectTransform;
        m_FloatingTrans = m_FloatingText.rectTransform;
        // The lantern light fades to transparent and back forever, one second each way.
        m_LaternLight.DOFade(0f, 1).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
        // Back and shadow turn a full -360 degrees every 4 s, the taichi turns +360 every 8 s, and
        // the lantern swings to 2.5 degrees and back. FastBeyond360 makes a full turn count as
        // rotation rather than as no change.
        m_BackTrans.DORotate(new Vector3(0, 0, -360), 4, RotateMode.FastBeyond360).SetAutoKill(false).SetLoops(-1,LoopType.Restart).SetEase(Ease.Linear).Pause();
        m_ShadowTrans.DORotate(new Vector3(0, 0, -360), 4, RotateMode.FastBeyond360).SetAutoKill(false).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear).Pause();
        m_TaiChiTrans.DORotate(new Vector3(0, 0, 360), 8, RotateMode.FastBeyond360).SetAutoKill(false).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear).Pause();
        m_LaternTrans.DORotate(new Vector3(0, 0, 2.5f), 2.5f, RotateMode.Fast).SetAutoKill(false).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).Pause();
        m_ClickEffectTrans.localScale = Vector3.zero;
        // Both tweens start at time 0 and last 0.5 s: the ripple grows from zero scale to full
        // size while it fades out.
        m_ClickTweener = DOTween.Sequence().Insert(0, m_ClickEffectTrans.DOScale(Vector3.one, 0.5f)).SetAutoKill(false).
            Insert(0, m_ClickEffectTrans.GetComponent<Image>().DOFade(0, 0.5f));
        // Jumped to its end at once, so the ripple stays fully transparent until the first tap
        // restarts it.
        m_ClickTweener.Complete();

        // Completed immediately, leaving the screen image transparent. ShowBlackScreen and
        // HideBlackScreen later move this same tween back and forth.
        m_ScreenImage.DOFade(0, 1).SetAutoKill(false).Complete();

        if (UIRoot.Instance.m_MatchHeight)
        {
            m_ScreenImage.rectTransform.sizeDelta = UIRoot.Instance.m_FullScreenSize;
        }
    }

    public override void Open()
    {
        base.Open();
        m_ShadowTrans.DOPlay();
        m_BackTrans.DOPlay();
        m_TaiChiTrans.DOPlay();
        m_LaternTrans.DOPlay();
        m_LaternLight.DOPlay();
        // Gold is reread on every open so the label matches the stored count.
        RefreshGold();
    }

    public override void Close()
    {
        base.Close();
        m_ShadowTrans.DOPause();
        m_BackTrans.DOPause();
        m_TaiChiTrans.DOPause();
        m_LaternTrans.DOPause();
        m_LaternLight.DOPause();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            ShowClickEffect();
        }
    }
    public void ShowClickEffect()
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = Input.mousePosition;
        List<RaycastResult> results = new List<RaycastResult>();
        // Raycasts the UI under the pointer; any hit means the tap landed on a UI element, so no
        // ripple is shown.
        UIRoot.Instance.m_GraphicRaycast.Raycast(eventData, results);
        if (results.Count > 0)
        {
            return;
        }
        // The screen position is converted through the main camera so the ripple appears where the
        // tap landed.
        m_ClickEffectTrans.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        m_ClickTweener.Restart();
    }

    public void RefreshName()
    {
        RefreshLanguageText();
        // From chapter index 4 onward the mission name and the map trigger are shown. Earlier
        // chapters hide both and stop the map trigger from taking clicks.
        if (GameDataManager.Instance.ChapterIndex >= 4)
        {
            m_MissionNameBg.Visiable();
            m_MissionNameText.Visiable();
            m_MapTrigger.raycastTarget = true;
        }
        else
        {
            m_MissionNameBg.InVisiable();
            m_MissionNameText.InVisiable();
            m_MapTrigger.raycastTarget = false;
        }
    }

    public void RefreshGold()
    {
        m_GoldText.text = GameDataManager.Instance.GoldCount.ToString();
    }

    public void RefreshLanguageText()
    {
        // Integer division maps each pair of mission enum values to one text ID: mission 0 or 1
        // gives 200, 2 or 3 gives 201, and 4 or 5 gives 202.
        m_MissionNameText.text = LanguageManager.Instance.GetText((200 + ((int)(MissionManager.Instance.m_MissionNow.m_MissionName) + 2) / 2 - 1).ToString());
        // The background width follows the new text plus 100 units of padding, and its height
        // matches the text.
        m_MissionNameTrans.sizeDelta = new Vector2(m_MissionNameText.preferredWidth + 100, m_MissionNameText.preferredHeight);
    }
    public void ShowMissionName(bool rightNow = false)
    {
        // rightNow switches visibility at once and enables the map trigger; otherwise Show is used
        // and the trigger stays off.
        if (rightNow)
        {
            m_MissionNameBg.Visiable();
            m_MissionNameText.Visiable();
            m_MapTrigger.raycastTarget = true;
        }
        else
        {
            m_MissionNameBg.Show();
            m_MissionNameText.Show();
            m_MapTrigger.raycastTarget = false;

        }
    }
    public void HideMissionName(bool rightNow = false)
    {
        if (rightNow)
        {
            m_MissionNameBg.InVisiable();
            m_MissionNameText.InVisiable();
            m_MapTrigger.raycastTarget = false;
        }
        else
        {
            m_MissionNameBg.Hide();
            m_MissionNameText.Hide();
            m_MapTrigger.raycastTarget = true;
        }
    }

    public void ShowBlackScreen(bool rightNow = true)
    {
        m_ScreenImage.raycastTarget = true;
        m_TitleImage.enabled = false;
        if (rightNow)
        {
            // Rewinding the parked fade restores the image's starting opacity at once; playing it
            // backwards moves there over the tween's one second.
            m_ScreenImage.DORewind(true);
        }
        else
        {
            m_ScreenImage.DOPlayBackwards();
        }
    }
    public void ShowBlackScreen(SpriteTextId ID)
    {
        // Any running fade is paused before the rewind, so the screen turns black at once. The
        // title sprite then fades in from alpha 0 over one second.
        m_ScreenImage.DOPause();
        m_ScreenImage.raycastTarget = true;
        m_ScreenImage.DORewind(true);
        m_TitleImage.SetSpriteText(ID);
        m_TitleImage.SetNativeSize();
        m_TitleImage.color = new Color(1f, 1f, 1f, 0f);
        m_TitleImage.enabled = true;
        m_TitleImage.DOFade(1f, 1f);
    }
    public void ShowBlackScreen(string ID, Action FinishCallBack)
    {
        m_ScreenImage.DOPause();
        m_ScreenImage.raycastTarget = true;
        m_ScreenImage.DORewind(true);
        string text = LanguageManager.Instance.GetText(ID);
        m_TitleText.text = text;
        // Height is measured with the full text set, so the box fits the final text. The text is
        // then cleared and typed in at 0.1 s per character before FinishCallBack runs; for
        // example, 30 characters take 3 s. FinishCallBack is invoked without a null check.
        m_TitleText.rectTransform.sizeDelta = new Vector2(800, m_TitleText.preferredHeight);
        m_TitleText.color = Color.white;
        m_TitleText.text = string.Empty;
        m_TitleText.enabled = true;
        m_TitleText.DOText(text, text.Length * 0.1f).OnComplete(() => {
            FinishCallBack();
        });
    }
    public void HideBlackScreen(bool rightNow = false)
    {
        m_ScreenImage.raycastTarget = false;
        if (rightNow)
        {
            // Completing the fade jumps straight to transparent and switches both titles off. The
            // other path replays the fade to transparent and fades both titles out over one
            // second.
            m_ScreenImage.DOComplete();
            m_TitleImage.enabled = false;
            m_TitleText.enabled = false;
        }
        else
        {
            m_ScreenImage.DORestart(true);
            m_TitleImage.DOFade(0f, 1f);
            m_TitleText.DOFade(0f, 1f);
        }
    }
    
    public void ShowFloatingText(string textId)
    {
        // Stops the pending close from an earlier message, so each new text stays up for its full
        // two seconds.
        CoroutineManager.Instance.RemoveCoroutine("DelayCloseFloating");
        string txt = LanguageManager.Instance.GetText(textId);
        m_FloatingText.text = txt;
        m_FloatingGo.SetActive(true);
        CoroutineManager.Instance.AddCoroutine("DelayCloseFloating", DelayCloseFloating());
    }
    IEnumerator DelayCloseFloating()
    {
        yield return new WaitForSeconds(2f);
        m_FloatingGo.SetActive(false);
    }
    //===============================================================
    public void Btn_ShowTip()
    {
        if (GameDataManager.Instance.m_IsEndTime)
        {
            return;
        }
        SoundManager.Instance.PlayEffect(SoundName.effect_button);
        Window_Tips tips = WindowManager.Instance.GetWindow<Window_Tips>(WindowName.Window_Tips);

        // The tip button toggles: if the tips window is already active, it is closed instead of
        // reopened.
        if (tips != null && tips.gameObject.activeInHierarchy)
        {
            tips.Close();
            return;
        }
        WindowManager.Instance.OpenWindow<Window_Tips>(WindowName.Window_Tips);

    }

    public void Btn_ShowCloseConfirm()
    {
        if (GameDataManager.Instance.m_IsEndTime)
        {
            return;
        }
        SoundManager.Instance.PlayEffect(SoundName.effect_button);
        WindowManager.Instance.OpenWindow<Window_Setting>(WindowName.Window_Setting).OpenSettting();
    }

    public void Btn_OpenMap()
    {
        if (GameDataManager.Instance.m_IsEndTime)
        {
            return;
        }

        Window_Tips tips = WindowManager.Instance.GetWindow<Window_Tips>(WindowName.Window_Tips);

        // The map cannot be toggled while the tips window is open.
        if (tips != null && tips.gameObject.activeInHierarchy)
        {
            return;
        }

        SoundManager.Instance.PlayEffect(SoundName.effect_button);
        Window_Map window = WindowManager.Instance.GetWindow<Window_Map>(WindowName.Window_Map);
        // Opens the map when it is missing or inactive; otherwise closes it.
        if (window == null || !window.gameObject.activeInHierarchy)
        {
            WindowManager.Instance.OpenWindow<Window_Map>(WindowName.Window_Map);
        }
        else
        {
            window.Close();
        }
    }
}
