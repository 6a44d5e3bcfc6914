/*
 * Controls the scene with the door and the paintings. Init creates paused yoyo fades for the lamp
 * and the candle. Open restarts those fades along with the BGM, rain and lightning, and Close
 * pauses them. ChargeChat uses saved flags to pick a chat and to decide whether the paintings
 * show. OpenDoor is called from Pop9_DoorLock once both masks are set. Btn_PaintClick plays chat
 * 16 and then loads Mission2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Mission9 : MissionBase
{
    public Image m_FlashImage;//閃光
    public Image[] m_DoorCloseImages;//門關的照片
    public Image[] m_DoorMaskImages;//門的畫類型
    public Image m_DoorCloseTrigger;//門的開關
    public Image m_CandleFire;//蠟燭火焰燃燒
    public Image m_LightImage;//燈的光照
    public Image m_PaintImage;//繪製畫作
    public Image m_Paint2Image;//繪製畫作1
	
	private static Action ip ;
		
		///<summary>
		/// 開幕Mission9
		/// </summary>
    public override void Init(MissionManager Manager, MissionName Name)
    {
        base.Init(Manager, Name);
        // Fades to 0.5 over 3 s and back, forever. The tween is created paused and not
        // auto-killed, so DORestart in Open can replay it.
        m_LightImage.DOFade(0.5f, 3).SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
        m_CandleFire.DOFade(0.5f, 3).SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
    }

    public override void Open()
    {
        base.Open();
        m_LightImage.DORestart();//燈光照亮
        m_CandleFire.DORestart();//蠟燭點燃
        SoundManager.Instance.PlayBGM(SoundName.bgm_realscene);
        SoundManager.Instance.PlayRain();
        StartCoroutine(Flash());//開始的閃爍
    }

    public override void Close()
    {
        base.Close();
        m_LightImage.DOPause();
        m_CandleFire.DOPause();
    }

    public override void ChargeChat()//Mission9區段繪畫對話開啟
    {
        // When StartChat returns true, none of the later flag checks run on this call.
        if (m_Chat.StartChat("14", true))
        {
            return;
        }

        // Until OpenM9Door is saved, the paintings are left untouched.
        if (!GameDataManager.Instance.GetOpreationData("OpenM9Door"))//進房間
        {
            return;
        }

        m_Paint2Image.Visiable(true);
        m_PaintImage.Visiable();

        if (!GameDataManager.Instance.GetOpreationData("WatchChat15"))
        {
            // m_ChargeChat is cleared and chat 15 starts after a 2 s delay. The return stops the
            // WatchChat16 check from running on this call.
            m_ChargeChat = false;
            CoroutineManager.Instance.DelayStart(2f, () =>
             {
                 m_Chat.StartChat("15", true);
             });
            return;
        }

        // After chat 16 has been watched, the paintings shown just above are hidden again.
        if (GameDataManager.Instance.GetOpreationData("WatchChat16"))
        {
            m_Paint2Image.InVisiable();
            m_PaintImage.InVisiable();
        }
    }

    public void OpenDoor()//打開房間
    {
        for (int i = 0; i < m_DoorCloseImages.Length; i++)
        {
            m_DoorCloseImages[i].Hide();
        }

        m_DoorMaskImages[0].Hide();
        // The door trigger is switched off only after the second mask's hide tween finishes.
        m_DoorMaskImages[1].Hide().OnComplete(() =>
        {
            m_DoorCloseTrigger.gameObject.SetActive(false);
        });

        m_Paint2Image.Visiable(true);
        m_PaintImage.Visiable();
    }

    public void Btn_PaintClick()//畫的點擊
    {
        m_Chat.StartChat("16", true);
        // The callback is set after the chat starts, and it changes scene only once the chat
        // finishes.
        m_Chat.SetFinishCallBack(() =>
        {
            GameManager.Instance.GoTo(MissionName.Mission2, true, null);
        });
    }

    IEnumerator Flash()
    {
        // The call is qualified because System is imported, and System.Random would make a bare
        // Random ambiguous.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 20.0f));
        while (true)
        {
            float flashtime = UnityEngine.Random.Range(0.1f, 1.0f);
            float cd = UnityEngine.Random.Range(0.0f, 20.0f);
            m_FlashImage.DOKill();
            m_FlashImage.color = Color.white;
            m_FlashImage.DOFade(0, flashtime);
            SoundManager.Instance.PlayEffect(SoundName.effect_flash);
            yield return new WaitForSeconds(cd);
        }
    }
}
