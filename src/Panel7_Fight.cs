/*
 * Runs a boss fight: a random sign shrinks toward zero, and the player must tap the matching spell
 * before it vanishes, or lose one of three lives. The boss has three lives, and each one takes
 * nine correct hits. Losing all player lives resets the boss and offers a gold-paid skip. Open
 * hides the bag and common windows and switches music, and Close restores them, with the mission's
 * m_IsFight flag following both.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Panel7_Fight : PanelBase
{
    public Image[] m_MyLifeImages;
    public Image[] m_LifeImages;
    public Image[] m_SpellImages;
    public Image[] m_ManImages;
    public Image m_SignImage;
    public Image m_FloatingSpellImage;
    public Image m_BossBgImage;
    public Image m_HurtImage;
    public Sprite[] m_LifeSprites;
    public Sprite[] m_SignSprites;
    public Sprite[] m_SpellSprites;
    public GameObject m_FailedPanel;
    public RectTransform m_PanelBgTrans;
    public RectTransform m_BgTrans;
    public RectTransform m_BaiHuTrans;
    RectTransform m_BossBgTrans;
    RectTransform m_FloatingSpellTrans;
    RectTransform m_SignTrans;
    Window_Bag m_Bag;
    public Mission7 m_Mission;

    /// <summary>
    /// Index of the next life image to hide; it counts from 8 down, and passing below 0 ends one
    /// boss life.
    /// </summary>
    int m_EnemyLifePointNow;
    int m_EnemyLifes;
    int m_MyLifes;
    /// <summary>
    /// Current sign index; -1 after Open so the first random pick is always accepted.
    /// </summary>
    int m_NowSign;

    /// <summary>
    /// Gold cost of skipping; dropped to 0 in Open once the fight has been won before.
    /// </summary>
    internal int m_SkipGold = 20;

    public override void Init()
    {
        base.Init();

        m_SignTrans = m_SignImage.rectTransform;
        m_FloatingSpellTrans = m_FloatingSpellImage.rectTransform;
        m_BossBgTrans = m_BossBgImage.rectTransform;

        // Full-screen layouts scale the background and hurt overlay and resize the panel.
        if (UIRoot.Instance.m_MatchHeight)
        {
            m_BgTrans.localScale = UIRoot.Instance.m_FullScreenScale;
            m_HurtImage.rectTransform.localScale = UIRoot.Instance.m_FullScreenScale;
            m_PanelBgTrans.sizeDelta = UIRoot.Instance.m_FullScreenSize;
        }

        // These tweens are created paused and not auto-killed, so DORestart can replay them; the
        // rotation loops forever, and the fades pulse out and back once.
        m_BossBgImage.DOFade(1f, 0.25f).SetAutoKill(false).SetLoops(2, LoopType.Yoyo).Pause();
        m_BossBgTrans.DORotate(new Vector3(0f, 0f, -360f), 2f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetAutoKill(false).SetLoops(-1, LoopType.Restart).Pause();
        m_SignImage.DOFade(0f, 0.25f).SetAutoKill(false).SetLoops(2, LoopType.Yoyo).Pause();
        m_HurtImage.DOFade(1f, 0.15f).SetAutoKill(false).SetLoops(2, LoopType.Yoyo).Pause();
    }

    public override void Open()
    {
        base.Open();

        if (GameDataManager.Instance.GetOpreationData("FightBoss"))
            m_SkipGold = 0;

        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);

        WindowManager.Instance.CloseWindow(WindowName.Window_Common);
        WindowManager.Instance.CloseWindow(WindowName.Window_Bag);

        m_NowSign = -1;

        SoundManager.Instance.PlayBGM(SoundName.bgm_fight);

        ResetBoss();
        m_BossBgTrans.DORestart(true);

        m_Mission.m_IsFight = true;
    }

    public override void Close()
    {
        base.Close();

        WindowManager.Instance.OpenWindow<Window_Bag>(WindowName.Window_Bag);
        WindowManager.Instance.OpenWindow<Window_Common>(WindowName.Window_Common);

        SoundManager.Instance.PlayBGM(SoundName.bgm_realscene);
        m_Mission.m_IsFight = false;
    }
    public void ResetBoss()
    {
        // Eight is the top life-image index, so each boss life needs hits on indices 8 through 0.
        m_EnemyLifePointNow = 8;
        m_EnemyLifes = 3;
        m_MyLifes = 3;

        m_ManImages[1].Hide();
        m_ManImages[0].Hide();
        m_ManImages[2].Show();

        // Life sprites are chosen by remaining boss lives: 3 lives use sprite 2.
        int lifeSpriteIndex = m_EnemyLifes - 1;

        for (int i = 0; i < m_LifeImages.Length; i++)
        {
            m_LifeImages[i].sprite = m_LifeSprites[lifeSpriteIndex];
            m_LifeImages[i].Show();
        }

        for (int i = 0; i < m_MyLifeImages.Length; i++)
        {
            m_MyLifeImages[i].DOColor(Color.red, 1f);
        }

        RandomSign();
        // This kills the countdown RandomSign just started, so after a reset the sign stays full
        // size until the next RandomSign.
        m_SignTrans.DOKill();
    }

    void RandomSign()
    {
        m_SignTrans.DOKill();
        // Any running sign flash is finished before the image is swapped and restarted.
        m_SignImage.DOComplete();

        int newSign = -1;
        // Re-rolls until the sign changes, so with a sign already set it needs at least two sign
        // sprites to end.
        while(true)
        {
            newSign = Random.Range(0, m_SignSprites.Length);

            if (newSign != m_NowSign)
                break;
        }
        m_NowSign = newSign;

        m_SignImage.sprite= m_SignSprites[m_NowSign];
        m_SignImage.DORestart(true);
        m_SignTrans.localScale = Vector3.one;

        // Time allowed shrinks with the boss's remaining lives: 3 give 2.25 s and 1 gives 0.75 s,
        // each after a 0.5 s delay; reaching zero counts as a miss.
        m_SignTrans.DOScale(Vector3.zero, m_EnemyLifes * 0.75f).SetDelay(0.5f).OnComplete(()=> {
            Failed();
        });
    }
    void Failed()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_beattacked);
        Camera.main.DOShakePosition(0.1f, 5f, 100, 90f, false).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo);
        m_BossBgImage.DORestart(true);
        m_HurtImage.DORestart(true);
        m_MyLifes--;

        // On the last life the boss is reset before the skip offer, so declining the offer leaves
        // a fresh fight.
        if (m_MyLifes <= 0)
        {
            ResetBoss();
            ShowFaildPanel();
        }
        else
        {
            // Lives are counted down, so dropping from 3 to 2 blackens life image 2.
            m_MyLifeImages[m_MyLifes].DOColor(Color.black, 1f);
            RandomSign();
        }
    }
    void SuccessAll()
    {
        // A repeat win only closes the panel; items and unlocks are granted once, through the
        // saved "FightBoss" record.
        if (GameDataManager.Instance.GetOpreationData("FightBoss"))
        {
            Close();
            return;
        }
        GameDataManager.Instance.SaveOperationData("FightBoss");
        GameDataManager.Instance.SavePurchaseInfo("UnLockBaiHu");

        m_Bag.DeleteItem("M7Sword");
        m_Bag.DeleteItem("M5Spell1");
        m_Bag.DeleteItem("M5Spell2");
        m_Bag.DeleteItem("M5Spell3");
        m_Bag.DeleteItem("M5Spell4");
        m_Bag.DeleteItem("M5Spell5");
        m_Bag.DeleteItem("M10Book");
        m_Bag.DeleteItem("M10RedBowl");
        m_Bag.DeleteItem("M10RedPen");
        m_SignImage.Hide();
    }
    public void ShowFaildPanel()
    {
        m_FailedPanel.SetActive(true);
        // The skip needs at least m_SkipGold gold; gold is deducted only after SuccessAll, and the
        // boss is shown defeated.
        WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowSkipFight(m_SkipGold,() => {
            if (GameDataManager.Instance.GoldCount < m_SkipGold)
            {
                WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowGoldNotEnough(()=> {
                    m_FailedPanel.SetActive(false);
                });
                return;
            }
            m_FailedPanel.SetActive(false);
            // A fight that was already won before skips straight to Close without charging.
            if (GameDataManager.Instance.GetOpreationData("FightBoss"))
            {
                Close();
                return;
            }
            SuccessAll();
            GameDataManager.Instance.GoldCount -= m_SkipGold;

            for (int i = 0; i < m_LifeImages.Length; i++)
            {
                m_LifeImages[i].InVisiable();
            }

            m_ManImages[2].InVisiable();
            m_ManImages[1].InVisiable();
            m_ManImages[0].Visiable();

            WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common).RefreshGold();
        }, () => {
            m_FailedPanel.SetActive(false);
        });
    }
    public void Btn_SelectSpell(int index)
    {
        for (int i = 0; i < m_SpellImages.Length; i++)
        {
            // Spell buttons stay disabled until the flying spell lands, so only one spell is
            // judged at a time.
            m_SpellImages[i].raycastTarget = false;
        }

        // Tilts the flying spell by its slot: index 0 leans -30°, 2 is upright and 4 leans +30°.
        m_FloatingSpellTrans.rotation = Quaternion.Euler(45f, 0f, (index - 2) * 15f);
        m_FloatingSpellTrans.localScale = Vector3.one;
        m_FloatingSpellTrans.anchoredPosition = m_SpellImages[index].rectTransform.anchoredPosition;
        m_FloatingSpellImage.sprite = m_SpellSprites[index];
        m_FloatingSpellImage.color = Color.white;

        m_FloatingSpellTrans.DOAnchorPos(m_SignImage.rectTransform.anchoredPosition, 0.2f);
        m_FloatingSpellTrans.DOScale(new Vector3(0.25f, 0.25f, 0.25f), 0.2f).OnComplete(() => {
            m_FloatingSpellImage.color = Color.clear;

            if (m_NowSign == index)
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_attack);
                m_BaiHuTrans.DOShakeAnchorPos(0.5f, new Vector2(3f, 3f), 50, 90f, false, true);
                m_LifeImages[m_EnemyLifePointNow].Hide();
                m_EnemyLifePointNow--;

                // A new sign is drawn before the life check; if this hit ends a boss life, the
                // next lines kill its countdown.
                RandomSign();

                if (m_EnemyLifePointNow < 0)
                {
                    m_SignTrans.DOKill();
                    m_EnemyLifes--;
                    m_EnemyLifePointNow = 8;
                    if (m_EnemyLifes <= 0)
                    {
                        for (int i = 0; i < m_SpellImages.Length; i++)
                        {
                            m_SpellImages[i].raycastTarget = true;
                        }
                        SuccessAll();
                    }
                    else
                    {
                        // Chat id is 51 minus the remaining boss lives, so 2 lives give "49" and 1
                        // gives "50".
                        WindowManager.Instance.OpenWindow<Window_Chat>(WindowName.Window_Chat).StartChat((51 - m_EnemyLifes).ToString());
                        // Boss images are indexed by remaining lives: going from 3 to 2 shows
                        // image 1 and hides image 2.
                        m_ManImages[m_EnemyLifes - 1].Show();
                        m_ManImages[m_EnemyLifes].Hide();
                        int lifeSpriteIndex = m_EnemyLifes - 1;
                        for (int i = 0; i < m_LifeImages.Length; i++)
                        {
                            m_LifeImages[i].sprite = m_LifeSprites[lifeSpriteIndex];
                            m_LifeImages[i].Show();
                        }
                    }
                }
            }
            else
            {
                Failed();
            }

            // Buttons are re-enabled after every outcome, including a miss and the final win.
            for (int i = 0; i < m_SpellImages.Length; i++)
            {
                m_SpellImages[i].raycastTarget = true;
            }
        });
    }
}
