/*
 * Shows a sprite in its own proportions: a 200 by 100 texture rect gives aspect ratio 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipPic : MonoBehaviour {
	public Image m_Image;
	public AspectRatioFitter m_Fitter;

	public void Init(Sprite Sprite){
		m_Image.sprite = Sprite;
		m_Fitter.aspectRatio = Sprite.textureRect.width / Sprite.textureRect.height;

		gameObject.SetActive (true);
	}
}
