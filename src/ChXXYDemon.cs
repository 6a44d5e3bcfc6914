/*
 * Blinks the eye image at random intervals: once the inherited timer reaches the cooldown, it
 * resets, picks a new cooldown of one to three seconds, and starts a coroutine that steps the eye
 * sprites forward and then back.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChXXYDemon : ChacaterBase
{
    public Image m_EyeImage;

    public Sprite[] m_EyeSprites;

    public float m_WinkInterval;

    private float m_winkCD = 3;
    
    protected override void Update() {
        base.Update();
        if (this.m_timer >= m_winkCD) {
            this.m_timer = 0;
            this.m_winkCD = UnityEngine.Random.Range(1f, 3f);
            StartCoroutine(Wink());
        }
    }

    private IEnumerator Wink() {
        int i = 0;
        while (i < m_EyeSprites.Length) {
            this.m_EyeImage.sprite = this.m_EyeSprites[i];
            yield return new WaitForSeconds(this.m_WinkInterval);
            i++;
        }
        // With three sprites the frames run 0, 1, 2, then 2, 1, 0, so the last sprite shows for
        // two intervals.
        i--;
        while (i >= 0) {
            this.m_EyeImage.sprite = this.m_EyeSprites[i];
            yield return new WaitForSeconds(this.m_WinkInterval);
            i--;
        }
    }
}
