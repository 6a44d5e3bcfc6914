/*
 * Controls a rainy scene. Init builds one paused, looping ripple sequence per wave image. Open
 * plays those ripples, starts the BGM and rain sound, and launches the lightning coroutine, and
 * Close pauses the ripples again. PreHookBukkit raises m_HookRopeTrans, then attaches
 * m_HookBukkitTrans to it and lowers the two together. Both hook methods play m_WaterAnim.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Mission8 : MissionBase
{
    public Image m_FlashImage;//閃光，打雷效果 
    public Image[] m_WaveImages;//層層疊疊漣漪的效果
    /// <summary>
    /// These sequences are created in Init, so Open and Close need Init to have run first.
    /// </summary>
    Sequence[] m_WaveTweeners;//預設漣漪的效果     
    public RectTransform m_HookBukkitTrans;//掛鉤    
    public RectTransform m_HookRopeTrans;//掛鉤鏈   
    public PlayFrameBySprites m_WaterAnim;//抓的時候佔存

    public override void Init(MissionManager Manager, MissionName Name)
    {
        base.Init(Manager, Name);
        m_WaveTweeners = new Sequence[m_WaveImages.Length];
        for (int i = 0; i < m_WaveImages.Length; i++)
        {
            // Each ripple scales to 1 over 0.2 s and starts fading out at 0.1 s. A random start
            // delay of up to 0.5 s keeps the ripples out of step. SetAutoKill(false) keeps the
            // sequence alive, so it can be paused and played again on every Open and Close.
            m_WaveTweeners[i] = DOTween.Sequence().Append(m_WaveImages[i].rectTransform.DOScale(new Vector3(1, 1, 1), 0.2f)).Insert(0.1f, m_WaveImages[i].DOFade(0, 0.1f)).SetDelay(Random.Range(0f, 0.5f))
                .SetAutoKill(false).SetLoops(-1, LoopType.Restart).Pause();
        }
    }

    public override void Open()
    {
        base.Open();
        for (int i = 0; i < m_WaveImages.Length; i++)
        {
            m_WaveTweeners[i].PlayForward();//下雨的漣漪效果
        }
        SoundManager.Instance.PlayBGM(SoundName.bgm_realscene);
        SoundManager.Instance.PlayRain();
        StartCoroutine(Flash());//閃光的效果敘述子
    }

    public override void Close()
    {
        base.Close();
        for (int i = 0; i < m_WaveImages.Length; i++)
        {
            m_WaveTweeners[i].Pause();
        }
    }

    /// <summary>
    /// 給Mission8鉤子預備的方法
    /// </summary>
    public void PreHookBukkit()
    {
        // The rope rises to y 110 over 1 s. Only then is the bucket reparented, so it follows the
        // rope down to -50.
        m_HookRopeTrans.DOAnchorPosY(110, 1).OnComplete(() =>
        {			
			m_HookBukkitTrans.SetParent(m_HookRopeTrans);	//將掛鉤的桶子子物件化在掛鉤箱上方
			m_HookRopeTrans.DOAnchorPosY(-50, 1);			//掛鉤產生下降效果		
        });
    }

    public void SetM8BukkitRope()	//掛鉤
    {
		m_WaterAnim.Play();//抓的時候佔存啟動		
    }
	
    public void PullM8Bukkit()	//拉起掛鉤
    {
        m_WaterAnim.Play();//拉起的佔存啟動        
    }

    IEnumerator Flash()
    {
        // The first flash comes after a random 0 to 20 s, and the loop then repeats with no exit
        // condition.
        yield return new WaitForSeconds(Random.Range(0.0f, 20.0f));//開始時的閃烈
        while (true)
        {
            float flashtime = Random.Range(0.1f, 1.0f);//變數宣告為閃爍的範圍
            float cd = Random.Range(0.0f, 20.0f);//變數宣告為CD時間的範圍
            // Killing any fade still in progress keeps an old tween from fighting with the reset
            // to full white.
            m_FlashImage.DOKill();//終止閃爍之物件
            m_FlashImage.color = Color.white;//閃爍效果為白色
            m_FlashImage.DOFade(0, flashtime);//閃爍時間
            SoundManager.Instance.PlayEffect(SoundName.effect_flash);//閃爍的聲音
            yield return new WaitForSeconds(cd);//在cd時間中等待
        }
    }
}
