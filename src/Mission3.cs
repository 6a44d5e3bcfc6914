/*
 * Runs the scene's background motion and the puzzle steps tied to the chicken and the shovel. Init
 * builds paused, non-auto-killed tweens for the birds, the points in m_WainPointTrans and both
 * light images. Open resumes them and Close pauses them, so the tweens survive repeated opening
 * and closing of the mission. ChargeChat picks a dialogue from saved operation flags, and the
 * public handlers move the chicken to feeding spots or play the shovel animation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Mission3 : MissionBase
{
    public Image m_LightImage;

    public Image m_WainLight;

    public Image m_ShovelImage;

    public RectTransform[] m_WainPointTrans;

    public RectTransform[] m_BirdTrans;

    public ChickenControl m_Chicken;

    private Sequence[] m_BirdSequence;

    public GameObject m_MemoryGo;

    public override void Init(MissionManager Manager, MissionName Name)
    {
        base.Init(Manager, Name);
        // Each bird gets one looping sequence of three linear legs to random points, followed by a
        // 5 to 9 second wait and a 1 to 4 second start delay. The random values are drawn once
        // here, so every loop of a bird repeats the same path.
        this.m_BirdSequence = new Sequence[this.m_BirdTrans.Length];
        for (int i = 0; i < this.m_BirdTrans.Length; i++)
        {
            this.m_BirdSequence[i] = DOTween.Sequence().Append(this.m_BirdTrans[i].DOAnchorPos(new Vector2(Random.Range(-316, -200), Random.Range(220, 302)), Random.Range(2, 4), false).SetEase(Ease.Linear)).Append(this.m_BirdTrans[i].DOAnchorPos(new Vector2(Random.Range(230, 300), Random.Range(235, 302)), Random.Range(4, 10), false).SetEase(Ease.Linear)).Append(this.m_BirdTrans[i].DOAnchorPos(new Vector2(Random.Range(378, 450), 337f), Random.Range(1, 3), false).SetEase(Ease.Linear)).AppendInterval(Random.Range(5, 10)).SetDelay(Random.Range(1, 5)).SetAutoKill(false).SetLoops(-1, LoopType.Restart).Pause();
        }
        for (int j = 0; j < this.m_WainPointTrans.Length; j++)
        {
            // Shakes with strength 1 and vibrato 1 over 10 seconds, looped as yoyo, and is paused
            // until Open plays it by its target.
            this.m_WainPointTrans[j].DOShakePosition(10f, 1f, 1, 90f, false, true).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
        }
        // This fade has no loops, so after Open plays it once it stays at 0.3 alpha. The
        // m_LightImage fade below pulses forever between its start alpha and 0.8.
        m_WainLight.DOFade(0.3f, 2f).SetEase(Ease.InOutBounce).SetAutoKill(false).Pause();
        this.m_LightImage.DOFade(0.8f, 10f).SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
    }

    public override void Open()
    {
        base.Open();
        this.m_LightImage.DOPlayForward();
        this.m_WainLight.DOPlayForward();
        for (int i = 0; i < this.m_BirdTrans.Length; i++)
        {
            this.m_BirdSequence[i].PlayForward();
        }
        for (int j = 0; j < this.m_WainPointTrans.Length; j++)
        {
            this.m_WainPointTrans[j].DOPlayForward();
        }
        // m_ChapterIndex comes from MissionBase, and chapters below 4 get the dream music while
        // later ones get the real-scene music.
        if (this.m_ChapterIndex < 4)
        {
            SoundManager.Instance.PlayBGM(SoundName.bgm_dreamscene);
        }
        else
        {
            SoundManager.Instance.PlayBGM(SoundName.bgm_realscene);
        }
        SoundManager.Instance.PauseRain();
    }

    public override void Close()
    {
        base.Close();
        this.m_LightImage.DOPause();
        for (int i = 0; i < this.m_BirdTrans.Length; i++)
        {
            this.m_BirdSequence[i].Pause();
        }
        for (int j = 0; j < this.m_WainPointTrans.Length; j++)
        {
            this.m_WainPointTrans[j].DOPause();
        }
        this.m_WainLight.DOPause();
        this.m_MemoryGo.SetActive(false);
    }

    public override void ChargeChat()
    {
        // Until WatchChat7 is saved, chat 7 starts only when all three items have been collected.
        // Otherwise nothing happens, and the end-time branch is not checked.
        if (!GameDataManager.Instance.GetOpreationData("WatchChat7"))
        {
            bool canChat = true;
            canChat &= GameDataManager.Instance.GetOpreationData("GetM2YanTai");
            canChat &= GameDataManager.Instance.GetOpreationData("GetM1XuanPaper");
            canChat &= GameDataManager.Instance.GetOpreationData("GetM3InkStick");
            if (canChat)
            {
                this.m_Chat.StartChat("7", true);
                return;
            }
        }
        else if (GameDataManager.Instance.m_IsEndTime)
        {
            // After chat 7, in end time, the memory object is shown and chat 35 plays, then the
            // game moves to Mission1 when it finishes.
            this.m_MemoryGo.SetActive(true);
            this.m_Chat.StartChat("35", false);
            this.m_Chat.SetFinishCallBack(delegate
            {
                GameManager.Instance.GoTo(MissionName.Mission1, false, null);
            });
        }
    }

    public void SetM3BeanPowder()
    {
        // The chicken moves to the nearer of two feeding spots. For example, a chicken at x 300
        // goes to x 458, and one at x 600 goes to x 548.
        if (this.m_Chicken.GetComponent<RectTransform>().anchoredPosition.x < 548f)
        {
            this.m_Chicken.MoveAndEat(new Vector2(458f, 106.5f), 0.5f);
            return;
        }
        this.m_Chicken.MoveAndEat(new Vector2(548f, 106.5f), 0.5f);
    }

    public void PreShovelM3Ground1()
    {
        this.m_Chicken.MoveAndEat(new Vector2(298f, 148f), 0.5f);
        this.Shovel();
    }

    public void PreShovelM3Ground2()
    {
        this.Shovel();
    }

    private void Shovel()
    {
        RectTransform rectTransform = this.m_ShovelImage.rectTransform;
        // The timeline runs as follows. From 0 to 0.25 seconds the shovel fades in over 0.1
        // seconds while it moves and tilts to 35 degrees. From 0.25 to 0.5 it slides to x -13.75
        // while rotating back to 0. From 0.5 to 0.6 it fades out.
        DOTween.Sequence().Append(m_ShovelImage.DOFade(1f, 0.1f)).Insert(0f, rectTransform.DOAnchorPos(new Vector2(17.4f, -174.9f), 0.25f, false)).Insert(0f, rectTransform.DORotate(new Vector3(0f, 0f, 35f), 0.25f, RotateMode.Fast)).Append(rectTransform.DOAnchorPosX(-13.75f, 0.25f, false)).Insert(0.25f, rectTransform.DORotate(new Vector3(0f, 0f, 0f), 0.25f, RotateMode.Fast)).Append(m_ShovelImage.DOFade(0f, 0.1f));
    }
}
