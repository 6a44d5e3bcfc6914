/*
 * Drives random eye blinks from the base timer: the first blink waits three seconds and later ones
 * one to three, and each blink plays the sprite array forward and back, one sprite per
 * m_WinkInterval.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChXXYNormal : ChacaterBase
{
    public Image m_EyeImage;

    public Sprite[] m_EyeSprites;

    public float m_WinkInterval;

    private float m_winkCD = 3;

    protected override void Update()
    {
        base.Update();
        if (this.m_timer >= m_winkCD)
        {
            this.m_timer = 0;
            this.m_winkCD = UnityEngine.Random.Range(1f, 3f);
            StartCoroutine(Wink());
        }
    }

    private IEnumerator Wink()
    {
        int i = 0;
        while (i < m_EyeSprites.Length)
        {
            this.m_EyeImage.sprite = this.m_EyeSprites[i];
            yield return new WaitForSeconds(this.m_WinkInterval);
            i++;
        }
        // Stepping back from the last index makes a full blink last twice the sprite count in
        // intervals; four sprites at 0.05 s take 0.4 s.
        i--;
        while (i >= 0)
        {
            this.m_EyeImage.sprite = this.m_EyeSprites[i];
            yield return new WaitForSeconds(this.m_WinkInterval);
            i--;
        }
    }
}
