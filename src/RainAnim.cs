/*
 * Animates each image as a rain streak: every 0.08 seconds, a coroutine started on enable steps
 * all images, alternating a shown two-frame sprite run with a hidden pause of 0 to 39 ticks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RainAnim : MonoBehaviour {
	
	public Image[] m_MyImage;
	public RainInfo[] m_Rains;

	private int[] m_RainType;
	private int[] m_RainIndex;
    private int[] m_MaxIndex;


	void Awake(){
		m_RainType = new int[m_MyImage.Length];
		m_RainIndex = new int[m_MyImage.Length];
        m_MaxIndex = new int[m_MyImage.Length];
	}

	void OnEnable () {
        StartCoroutine(Rain());
    }


	IEnumerator Rain(){
		while (true) {
			for (int i = 0; i < m_MyImage.Length; i++) {
				// The arrays start at zero, so the first tick sends every image into a pause; type
				// 3 means hidden.
				if (m_RainIndex [i] >= m_MaxIndex [i]) {
					if (m_RainType [i] >= 2) {
						m_RainType [i] = Random.Range (0, 2);
                        m_MaxIndex[i] = 2;
						m_MyImage [i].enabled = true;
					} else {
						m_RainType [i] = 3;
                        m_MaxIndex[i] = Random.Range (0, 40);
						m_MyImage [i].enabled = false;
					}

					m_RainIndex [i] = 0;
				}

				if (m_RainType [i] < 2) {
					m_MyImage [i].sprite = m_Rains [m_RainType [i]].m_RainSprites [m_RainIndex [i]];
				}
					
				m_RainIndex [i]++;
			}

			yield return new WaitForSeconds (0.08f);
		}
	}
}
