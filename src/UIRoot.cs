/*
 * Root of the UI canvas: it fits the canvas scaler to the screen, runs a floating message tween,
 * shows loading overlays on m_LoadImage, and tracks open panels on a stack and open pops in a
 * list. Panels flagged in m_IsDrakOpenClose open or close at the dark midpoint of a yoyo fade on
 * the load image, which blocks input until then.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIRoot : MonoBehaviour
{
	public static UIRoot Instance { get; private set; }

	public Canvas m_Canvas { get; private set; }

	public Image m_LoadImage;

	public Text m_FloatingText;

	public RectTransform m_MissionPanel;

	public RectTransform[] m_WindowPanels;

	public RectMask2D m_GameMask;

	public Image m_PopFgImage;

	public RectTransform m_PopPanel;

	public RectTransform m_PopScaleTrans;

	public GameObject m_PopsGo;

	public RectMask2D m_PopMask;

	public Stack<PanelBase> m_PanelCloseStacks = new Stack<PanelBase>();

	private List<PopBase> m_OpenedPops = new List<PopBase>();

	internal bool m_MatchHeight;

	internal Vector3 m_FullScreenScale;

	internal Vector2 m_FullScreenSize;

	internal float m_MatchWidthSclae;

	internal float m_MatchHeightScale;

	public RectTransform m_FloatingTrans;

	public GameObject m_LoadIconGo;

	public GraphicRaycaster m_GraphicRaycast;

	private Tweener m_LoadFadeYoYoTweener;

	private Tweener m_LoadFadeTweener;

	private Sequence m_FloatingTweener;

	public Guide m_Guide;

	public void Init()
	{
		Instance = this;
		m_Canvas = GetComponent<Canvas>();
		CanvasScaler scaler = GetComponent<CanvasScaler>();
		float referenceRatio = scaler.referenceResolution.x / scaler.referenceResolution.y;
		float screenRatio = (float)Screen.width / Screen.height;
		// A screen narrower than the reference matches width; otherwise the canvas matches height
		// and the 1136×640 frame is widened to fill the screen. At 2272×1080 the height scale is
		// 1.6875, fullScreenScale is 2272/(1136×1.6875), about 1.185, and m_FullScreenSize is
		// about 1346×758.
		if (referenceRatio > screenRatio)
		{
			scaler.matchWidthOrHeight = 0f;
		}
		else
		{
			m_MatchHeight = true;
			m_MatchWidthSclae = Screen.width / 1136f;
			m_MatchHeightScale = Screen.height / 640f;
			float fullScreenScale = Screen.width / (1136f * m_MatchHeightScale);
			m_FullScreenScale = new Vector3(fullScreenScale, fullScreenScale, 1f);
			m_FullScreenSize = new Vector2(1136f * fullScreenScale, 640f * fullScreenScale);
			scaler.matchWidthOrHeight = 1f;
			m_LoadImage.rectTransform.sizeDelta = m_FullScreenSize;
		}
		m_Guide.Init();
		// The sequence stays alive and paused so ShowFloatingText can replay it: the box rises to
		// local y 200 while the image and text fade out over 3 seconds.
		m_FloatingTweener = DOTween.Sequence().Append(m_FloatingTrans.DOLocalMoveY(200f, 3f)).Insert(0f, m_FloatingTrans.GetComponent<Image>().DOFade(0f, 3f))
			.Insert(0f, m_FloatingText.DOFade(0f, 3f))
			.SetAutoKill(false)
			.Pause();
		m_LoadImage.color = Color.black;
		// Completing it at once leaves the image transparent while keeping the 2-second fade for
		// CloseLoading to replay.
		m_LoadFadeTweener = m_LoadImage.DOFade(0f, 2f).SetAutoKill(false);
		m_LoadFadeTweener.Complete();
		// Two yoyo loops darken over 0.5 seconds and then lighten back, so the first step
		// completes at full darkness.
		m_LoadFadeYoYoTweener = m_LoadImage.DOFade(1f, 0.5f).SetLoops(2, LoopType.Yoyo).SetAutoKill(false)
			.Pause();
		m_PopScaleTrans.DOScale(Vector3.one, 0.15f).SetEase(Ease.OutBack).SetAutoKill(false)
			.Pause();
	}

	public void ShowFloatingText(TextID textId, bool restart = true)
	{
		m_FloatingText.SetText(textId);
		// The box takes the text's preferred size plus 50 units of padding on each axis.
		m_FloatingTrans.sizeDelta = new Vector2(m_FloatingText.preferredWidth + 50f, m_FloatingText.preferredHeight + 50f);
		if (restart)
		{
			m_FloatingTweener.Restart();
		}
	}

	public void ShowFloatingText(string text, bool restart = true)
	{
		m_FloatingText.text = text;
		m_FloatingTrans.sizeDelta = new Vector2(m_FloatingText.preferredWidth + 50f, m_FloatingText.preferredHeight + 50f);
		if (restart)
		{
			m_FloatingTweener.Restart();
		}
	}

	public void ShowTransLoading()
	{
		m_LoadImage.color = new Color(0f, 0f, 0f, 0.4f);
		m_LoadImage.raycastTarget = true;
		m_LoadIconGo.SetActive(true);
	}

	public void ShowBlackLoading()
	{
		m_LoadImage.color = Color.black;
		m_LoadImage.raycastTarget = true;
		m_LoadIconGo.SetActive(true);
	}

	public void CloseLoading(bool Fade = false)
	{
		m_LoadImage.raycastTarget = false;
		m_LoadIconGo.SetActive(false);
		if (Fade)
		{
			m_LoadFadeTweener.Restart();
		}
		else
		{
			m_LoadImage.color = Color.clear;
		}
	}

	public void OpenPanel(PanelBase PanelBase)
	{
		m_PanelCloseStacks.Push(PanelBase);
		if (PanelBase.m_IsDrakOpenClose[0])
		{
			// This finishes any running tween on the image, callbacks included, so an earlier
			// pending panel open or close runs before this one hooks the step callback.
			m_LoadImage.DOComplete(withCallbacks: true);
			m_LoadIconGo.SetActive(false);
			m_LoadImage.raycastTarget = true;
			m_LoadFadeYoYoTweener.OnStepComplete(delegate
			{
				PanelBase.Open();
				m_LoadImage.raycastTarget = false;
				// Removing the callback stops it from firing again at the end of the second loop.
				m_LoadFadeYoYoTweener.OnStepComplete(null);
			});
			// Restarts the yoyo fade alone; the load fade on the same image stays complete.
			m_LoadFadeYoYoTweener.Restart();
		}
		else
		{
			PanelBase.Open();
		}
	}

	public void ClosePanel()
	{
		// This closes the most recently opened panel, whichever it is, so the stack must not be
		// empty.
		PanelBase PanelBase = m_PanelCloseStacks.Pop();
		if (PanelBase.m_IsDrakOpenClose[1])
		{
			m_LoadImage.DOComplete(withCallbacks: true);
			m_LoadIconGo.SetActive(false);
			m_LoadImage.raycastTarget = true;
			m_LoadFadeYoYoTweener.OnStepComplete(delegate
			{
				PanelBase.Close();
				m_LoadImage.raycastTarget = false;
				m_LoadFadeYoYoTweener.OnStepComplete(null);
			});
			m_LoadFadeYoYoTweener.Restart();
		}
		else
		{
			PanelBase.Close();
		}
	}

	public void CloseAllPanel()
	{
		while (m_PanelCloseStacks.Count > 0)
		{
			// Each panel closes at once, with no dark fade.
			m_PanelCloseStacks.Pop().Close();
		}
	}

	public void OpenPop(PopBase PopBase)
	{
		// Opening a pop closes and drops every earlier one, so the list holds only this pop
		// afterwards.
		for (int i = 0; i < m_OpenedPops.Count; i++)
		{
			m_OpenedPops[i].Close();
		}
		m_OpenedPops.Clear();
		m_OpenedPops.Add(PopBase);
		m_PopMask.enabled = m_PopFgImage.enabled = PopBase.m_ShowFg;
		if (!m_PopsGo.activeInHierarchy)
		{
			m_PopsGo.SetActive(true);
		}
		// This replays the 0.15-second OutBack scale-in on the pop container.
		m_PopScaleTrans.DORestart();
	}

	public void ClosePop()
	{
		// At least one pop must be open.
		m_OpenedPops[m_OpenedPops.Count - 1].Close();
		m_OpenedPops.RemoveAt(m_OpenedPops.Count - 1);
		if (m_OpenedPops.Count <= 0)
		{
			m_PopsGo.SetActive(false);
			return;
		}
		bool showFg = false;
		for (int i = 0; i < m_OpenedPops.Count; i++)
		{
			showFg |= m_OpenedPops[i].m_ShowFg;
		}
		m_PopFgImage.enabled = m_PopMask.enabled = showFg;
	}

	public void CloseAllPop()
	{
		for (int i = 0; i < m_OpenedPops.Count; i++)
		{
			m_OpenedPops[i].Close();
		}
		m_OpenedPops.Clear();
		m_PopsGo.SetActive(false);
	}

	public void Btn_PanelClose()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_button);
		ClosePanel();
	}

	public void Btn_PopClose()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_button);
		ClosePop();
	}
}
