/*
 * Drives a rainy night scene: a pulsing light and candle, looping wave ripples, random lightning
 * flashes, and a one-time chapter 4 title card. Init builds every looping tween once, paused and
 * not auto-killed, so Open can restart them and Close can pause them on each visit. ChargeChat
 * first runs a two-step map guide until "WatchGuidMap2" is recorded, and after that it only plays
 * chat 59, once the book has been taken.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Mission10 : MissionBase
{
    public Image m_FlashImage;
    public Image m_CandleFire;
    public Image m_LightImage;
    public Image[] m_WaveImages;
    /// <summary>
    /// One sequence per element of m_WaveImages, at the same index.
    /// </summary>
    private Sequence[] m_WaveTweeners;

    public override void Init(MissionManager Manager, MissionName Name)
    {
        base.Init(Manager, Name);
        m_LightImage.DOFade(0.3f, 2).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).SetEase(Ease.InOutBounce).Pause();
        m_CandleFire.DOFade(0, 2).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).SetEase(Ease.InOutBounce).Pause();
        m_WaveTweeners = new Sequence[m_WaveImages.Length];
        for (int i = 0; i < m_WaveImages.Length; i++)
        {
            // Each ripple grows to 1.5× over 0.2 s and fades out over its last 0.1 s, and a random
            // start delay of 0 to 0.5 s keeps the ripples out of step.
            m_WaveTweeners[i] = DOTween.Sequence().SetAutoKill(false).Append(m_WaveImages[i].rectTransform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.2f)).Insert(0.1f, m_WaveImages[i].DOFade(0, 0.1f)).SetDelay(Random.Range(0f, 0.5f)).SetLoops(-1).Pause();
        }
    }

    public override void Open()
    {
        base.Open();

        m_LightImage.DORestart();
        m_CandleFire.DORestart();
        SoundManager.Instance.PlayBGM(SoundName.bgm_realscene);
        SoundManager.Instance.PlayRain();

        for (int i = 0; i < m_WaveImages.Length; i++)
        {
            m_WaveTweeners[i].PlayForward();
        }

        StartCoroutine(Flash());

        if (!GameDataManager.Instance.GetOpreationData("WatchCh4"))
        {
            // Chat charging is blocked while the title card shows and is unblocked by the delayed
            // callback 3 s later.
            m_ChargeChat = false;
            m_Common.ShowBlackScreen(SpriteTextId.Ch4);
            CoroutineManager.Instance.DelayStart(3f, () =>
            {
                // The chapter and the watched flag are saved only when the delay completes, not
                // when the card first appears.
                GameDataManager.Instance.SaveMissionData("ScriptChapter", 4);
                GameDataManager.Instance.SaveOperationData("WatchCh4");
                m_Common.HideBlackScreen(false);
                m_ChargeChat = true;
            });
        }
    }

    public override void ChargeChat()
    {
        if (!GameDataManager.Instance.GetPurchaseInfo("WatchGuidMap2"))
        {
            m_ChargeChat = false;
            // The two guided clicks are chained, so the second starts only after the first
            // completes, and chat charging resumes only after the second.
            WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowUseMap(() =>
            {
                UIRoot.Instance.m_Guide.InitClick(new Vector2(-370, 300), 35, "WatchGuidMap1", () =>
                {
                    UIRoot.Instance.m_Guide.InitClick(new Vector2(480, 0), 60, "WatchGuidMap2", () =>
                    {
                        m_ChargeChat = true;
                    }, 0);
                }, 0);
            });
        }
        else if (!GameDataManager.Instance.GetOpreationData("WatchChat59"))
        {
            if (GameDataManager.Instance.GetOpreationData("GetM10Book"))
            {
                m_Chat.StartChat("59", true);
            }
            else
            {
                return;
            }
        }
    }

    public override void Close()
    {
        base.Close();

        m_LightImage.DOPause();
        m_CandleFire.DOPause();
        for (int i = 0; i < m_WaveImages.Length; i++)
        {
            m_WaveTweeners[i].Pause();
        }
    }

    IEnumerator Flash()
    {
        // The first flash comes after a random 0 to 20 s wait; the loop has no exit of its own.
        yield return new WaitForSeconds(Random.Range(0f, 20f));
        while (true)
        {
            float flashtime = Random.Range(0.1f, 1f);
            float cd = Random.Range(0f, 20f);
            // Any unfinished fade is killed before the image is reset to opaque white, so two
            // fades never run on it at once.
            m_FlashImage.DOKill();
            m_FlashImage.color = Color.white;
            m_FlashImage.DOFade(0, flashtime);
            SoundManager.Instance.PlayEffect(SoundName.effect_flash);
            yield return new WaitForSeconds(cd);
        }
    }
}
