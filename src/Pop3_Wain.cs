/*
 * Runs a star-sequence lock: stars flash in the order given by one array of m_Keys, and the player
 * must click them in that same order. The round index m_Step is saved under "M3WainStep", so a
 * reopened panel resumes at the round reached. A correct entry moves to the next round, and after
 * the last round LockOpen switches to the opened view with spinning and scaling tweens. A wrong
 * entry replays the same round.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Pop3_Wain : LockBase
{
    [SerializeField]
    public Image[] m_StarImages;

    [SerializeField]
    public Image[] m_StarLights;

    [SerializeField]
    public GameObject m_CloseGo;

    [SerializeField]
    public GameObject m_OpenGo;

    [SerializeField]
    public GameObject m_WainGo;

    [SerializeField]
    public GameObject m_BlackHoleGo;

    [SerializeField]
    public GameObject m_SkipGo;

    [SerializeField]
    public RectTransform m_JigsawTrans;

    private RectTransform m_BlackHoleTrans;
    private RectTransform m_OpenTrans;
    private RectTransform[] m_StarLightTrans;
    private Sequence[] m_StarLightTweeners;
    /// <summary>
    /// Each array is one round; its entries index m_StarLights and m_StarLightTweeners, and their
    /// order is both the flash order and the click order to match.
    /// </summary>
    private List<int[]> m_Keys = new List<int[]>()
    {
        new [] { 2, 6, 4, 0 },
        new [] { 0, 2, 3, 6, 1},
        new [] { 4, 6 ,3, 1, 2, 5, 0},
    };

    /// <summary>
    /// Clicks of the current attempt as joined decimal digits, e.g. clicks 2, 6, 4, 0 give "2640";
    /// BlinkStar empties it.
    /// </summary>
    private string m_MyKey;
    private int m_Step;

    public override void Init(params string[] itemName)
    {
        m_OpenTrans = m_OpenGo.GetComponent<RectTransform>();
        m_BlackHoleTrans = m_BlackHoleGo.GetComponent<RectTransform>();
        base.Init(itemName);
    }

    protected override void OpenInit()
    {
        m_CloseGo.SetActive(false);
        m_WainGo.SetActive(false);
        m_OpenGo.SetActive(true);
        m_BlackHoleGo.SetActive(true);
        // SetLoops(-1) with a linear ease makes both parts turn forever, one full turn every 3
        // seconds.
        m_BlackHoleTrans.DORotate(new Vector3(0, 0, -360), 3, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
        m_OpenTrans.DORotate(new Vector3(0, 0, -360), 3, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
        m_JigsawTrans.localScale = m_OpenTrans.localScale = m_BlackHoleTrans.localScale = Vector3.one;
    }

    protected override void CloseInit()
    {
        m_StarLightTweeners = new Sequence[m_StarLights.Length];
        m_StarLightTrans = new RectTransform[m_StarLights.Length];
        for (int i = 0; i < m_StarLights.Length; i++)
        {
            m_StarLightTrans[i] = m_StarLights[i].rectTransform;
            // Each sequence scales a light to 2 while fading it to alpha 0 over 0.5 s;
            // SetAutoKill(false) and Pause keep it alive and idle so BlinkStar can restart it each
            // round.
            m_StarLightTweeners[i] = DOTween.Sequence().Append(m_StarLightTrans[i].DOScale(new Vector3(2, 2, 2), 0.5f)).Insert(0, m_StarLights[i].DOFade(0, 0.5f)).SetAutoKill(false).Pause();
        }
    }

    public override void Open()
    {
        base.Open();
        m_WainGo.SetActive(false);

        // The flashes only play while the operation is not yet recorded as done.
        if (!GameDataManager.Instance.GetOpreationData(m_OpreationName))
        {
            m_Step = GameDataManager.Instance.GetMissionData("M3WainStep");
            BlinkStar();
        }
    }

    public override void Close()
    {
        base.Close();
        // m_WainGo comes back on close only while the opened view's black hole is inactive.
        if (!m_BlackHoleGo.activeInHierarchy)
        {
            m_WainGo.SetActive(true);
        }
    }

    protected override void LockOpen()
    {
        base.LockOpen();
        // Star clicks are turned off so the opened lock takes no more input.
        foreach (var star in m_StarImages)
        {
            star.raycastTarget = false;
        }

        m_CloseGo.SetActive(false);
        m_WainGo.SetActive(false);
        m_OpenGo.SetActive(true);

        m_BlackHoleGo.SetActive(true);
        m_BlackHoleTrans.DORotate(new Vector3(0, 0, -360), 3, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
        m_OpenTrans.DORotate(new Vector3(0, 0, -360), 3, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
        m_BlackHoleTrans.DOScale(Vector3.one, 0.5f);
        // The jigsaw scales in only after the open ring has finished its own scale.
        m_OpenTrans.DOScale(Vector3.one, 0.5f).OnComplete(() =>
        {
            m_JigsawTrans.DOScale(Vector3.one, 0.5f);
        });
        m_SkipGo.SetActive(false);
    }

    void BlinkStar()
    {
        m_MyKey = string.Empty;
        //全部重新设置断开
        for (int i = 0; i < m_StarImages.Length; i++)
        {
            // Complete jumps every sequence to its end (scale 2, alpha 0), so no light from the
            // last attempt is left showing; this loop needs at least as many tweeners as
            // m_StarImages entries.
            m_StarLightTweeners[i].Complete();
            m_StarImages[i].raycastTarget = false;
        }

        int index = 0;
        for (; index < m_Keys[m_Step].Length; index++)
        {
            // Delays are index * 0.75 + 0.5 seconds, e.g. 0.5, 1.25, 2.0 and 2.75 s for four
            // stars; OnComplete(null) clears a callback left on the previous round's last star.
            m_StarLightTweeners[m_Keys[m_Step][index]].SetDelay(index * 0.75f + 0.5f).OnComplete(null).Restart();
        }

        // After the loop, index equals the key length, so index - 1 is the last star to flash;
        // clicks come back only when its flash ends.
        m_StarLightTweeners[m_Keys[m_Step][index - 1]].OnComplete(() =>
        {
            foreach (var star in m_StarImages)
            {
                star.raycastTarget = true;
            }
        });
    }

    public void Btn_StarClick(int index)
    {
        m_MyKey += index;
        // The clicked light is shown at full size and colour as feedback.
        m_StarLightTrans[index].localScale = Vector3.one;
        m_StarLights[index].color = Color.white;
        SoundManager.Instance.PlayEffect(SoundName.effect_wain);
        // The check waits until enough clicks are in, so a wrong click is only reported once the
        // full length has been entered.
        if (m_MyKey.Length >= m_Keys[m_Step].Length)
        {
            string key = string.Empty;
            for (int i = 0; i < m_Keys[m_Step].Length; i++)
            {
                key += m_Keys[m_Step][i];
            }
            if (key.Equals(m_MyKey))
            {
                // The new round is saved at once, so closing now still resumes from it.
                m_Step++;
                GameDataManager.Instance.SaveMissionData("M3WainStep", m_Step);
                if (m_Step >= m_Keys.Count)
                {
                    LockOpen();
                }
                else
                {
                    for (int i = 0; i < m_StarLightTweeners.Length; i++)
                    {
                        // Lights are hidden at zero scale before their sequences are rebuilt.
                        m_StarLightTrans[i].localScale = Vector3.zero;
                        m_StarLights[i].color = Color.white;
                        // Sequences are rebuilt from the reset scale and colour so the next
                        // round's flashes start from the restored values; the old one is killed.
                        m_StarLightTweeners[i].Kill();
                        m_StarLightTweeners[i] = DOTween.Sequence().Append(m_StarLightTrans[i].DOScale(new Vector3(2, 2, 2), 0.5f)).Insert(0, m_StarLights[i].DOFade(0, 0.5f)).SetAutoKill(false).Pause();
                    }
                    BlinkStar();
                }
            }
            else
            {
                // On a mismatch every light turns transparent and the same round replays, since
                // m_Step is unchanged.
                for (int i = 0; i < m_StarLights.Length; i++) m_StarLights[i].color = new Color(1, 1, 1, 0);
                BlinkStar();
            }
        }
    }
}
