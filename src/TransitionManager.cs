/*
 * Cross-fades between two screens: Transation captures the current frame, waits until
 * m_NextSceneReady is true, captures the next frame, and then OnRenderImage draws both through
 * m_Mat while _Progress rises from 0 to 1 over about a second.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class TransitionManager : MonoBehaviour
{
	public static TransitionManager Instance;

	public Material m_Mat;

	private Camera m_Camera;

	public RenderTexture m_PrevRender;

	public RenderTexture m_NextRender;

	private Texture m_PrevTex;

	private Texture m_NextTex;

	private float m_Progress;

	private bool m_Transation;

	internal bool m_NextSceneReady;

	private void Start()
	{
		Instance = this;
		m_Camera = GetComponent<Camera>();
		m_PrevRender = new RenderTexture(Screen.width, Screen.height, 24);
		m_NextRender = new RenderTexture(Screen.width, Screen.height, 24);
	}

	private void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
	{
		if (m_Transation)
		{
			m_Mat.SetTexture("_PrevTex", m_PrevTex);
			m_Mat.SetFloat("_Progress", m_Progress);
			Graphics.Blit(m_NextTex, destTexture, m_Mat);
		}
		else
		{
			Graphics.Blit(sourceTexture, destTexture);
		}
	}

	public void Transation()
	{
		// This is cleared here, so the caller must set it to true once the next screen is in
		// place, or the coroutine waits forever.
		m_NextSceneReady = false;
		StartCoroutine(TransationCoroutine());
	}

	private IEnumerator TransationCoroutine()
	{
		m_Camera.targetTexture = m_PrevRender;
		// Waiting for the end of the frame lets the camera render into the texture before output
		// goes back to the screen.
		yield return new WaitForEndOfFrame();
		m_PrevTex = m_PrevRender;
		m_Camera.targetTexture = null;
		while (!m_NextSceneReady)
		{
			yield return 0;
		}
		m_Camera.targetTexture = m_NextRender;
		yield return new WaitForEndOfFrame();
		m_NextTex = m_NextRender;
		m_Camera.targetTexture = null;
		m_Transation = true;
		while (m_Progress < 1f)
		{
			m_Progress += Time.deltaTime;
			yield return Time.deltaTime;
		}
		m_Transation = false;
		m_PrevTex = m_NextTex = null;
		m_Progress = 0f;
		UIRoot.Instance.m_LoadImage.raycastTarget = false;
	}
}
