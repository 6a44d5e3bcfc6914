/*
 * Fills one hint tile with a sprite and activates it in one of three states: InitPendect and the
 * one-argument InitTip give a clickable tile with no price, InitTip with a number also shows that
 * price on the gold background, and Lock gives a tile that ignores clicks.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipItem : MonoBehaviour {

	public Image m_Image;
	public Image m_GoldBg;
	public Text m_ConsumeText;
	public Button m_Button;

	public void InitPendect(Sprite Sprite){
		m_Image.sprite = Sprite;
		m_Image.raycastTarget = true;
		m_ConsumeText.enabled = false;
		m_GoldBg.enabled = false;

		gameObject.SetActive (true);
	}

	public void InitTip(Sprite Sprite, int Num){
		m_Image.sprite = Sprite;
		m_Image.raycastTarget = true;
		m_ConsumeText.text = Num.ToString ();
		m_GoldBg.enabled = m_ConsumeText.enabled = true;

		gameObject.SetActive (true);
	}

	public void InitTip(Sprite Sprite){
		m_Image.sprite = Sprite;
		m_Image.raycastTarget = true;
		m_GoldBg.enabled = m_ConsumeText.enabled = false;

		gameObject.SetActive (true);
	}


	public void Lock(Sprite Sprite){
		m_Image.sprite = Sprite;
		// With raycastTarget off, the image no longer receives clicks.
		m_Image.raycastTarget = false;
		m_GoldBg.enabled = m_ConsumeText.enabled = false;

		gameObject.SetActive (true);
	}
}
