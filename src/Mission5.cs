/*
 * A scene mission with looping ambient tweens, scripted hand and foot animations, and a chain of
 * story chats. Init builds the ambient tweens paused and kept alive. Open resumes them and Close
 * pauses them again, so the same tweens are reused on every visit. InitOperation restores the
 * washed and wiped hand state from saved operation flags. ChargeChat steps through the chats in a
 * fixed order and starts at most one per call, with the last one moving the game to Mission11. The
 * animation methods each build a one-off DOTween sequence whose timings are laid out on a single
 * timeline.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static StringManager;

public class Mission5 : MissionBase
{
    public Image m_CandleFire;
    public Image m_LightCandle;
    public Image m_LightImage;
    public Image m_RagBigImage;
    public Image[] m_FodImages;
    public Image m_FlowerDampImage;
    public RectTransform m_BookTrans;
    public RectTransform[] m_WashVatHandTrans;
    public RectTransform m_LotusLeafTrans;
    public RectTransform[] m_WipeHandTrans;
    public RectTransform m_RagTrans;
    public RectTransform[] m_FootTrans;
    public RectTransform m_ButterFlyTrans;
    public GameObject m_MemoryGo;
    public override void Init(MissionManager Manager, MissionName Name)
    {
        base.Init(Manager, Name);

        // Each tween loops forever as a yoyo. SetAutoKill(false) keeps it alive after Pause so
        // Open and Close can resume and pause it by target.
        m_ButterFlyTrans.DOShakePosition(10, 5, 1).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
        m_LightCandle.DOFade(0.3f, 3).SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
        m_CandleFire.DOFade(0, 3).SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
        m_LightImage.DOFade(0.8f, 10).SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
    }

    public override void Open()
    {
        base.Open();

        m_ButterFlyTrans.DOPlayForward();
        m_LightImage.DOPlayForward();
        m_LightCandle.DOPlayForward();
        m_CandleFire.DOPlayForward();
        // Chapters below 4 play the dream-scene music; later chapters play the real-scene music.
        if (m_ChapterIndex < 4)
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

        m_ButterFlyTrans.DOPause();
        m_LightImage.DOPause();
        m_LightCandle.DOPause();
        m_CandleFire.DOPause();
        // The memory object is hidden on leaving, so a visit never opens with it still showing.
        m_MemoryGo.SetActive(false);

    }

    public override void InitOperation()
    {
        base.InitOperation();

        // 检查手印
        if (GameDataManager.Instance.GetOpreationData("M5WashHand"))
        {
            // Once washing is saved, the hands over the vat stay hidden.
            m_WashVatHandTrans[0].GetComponent<Image>().InVisiable();
            m_WashVatHandTrans[1].GetComponent<Image>().InVisiable();
            // The wipe hands are shown only between washing and wiping. M5WashHand also makes them
            // visible at that stage, and after wiping they and the big rag are hidden.
            if (GameDataManager.Instance.GetOpreationData("M5WipeHand"))
            {
                m_WipeHandTrans[0].GetComponent<Image>().InVisiable();
                m_WipeHandTrans[1].GetComponent<Image>().InVisiable();
                m_RagBigImage.InVisiable();
            }
            else
            {
                m_WipeHandTrans[0].GetComponent<Image>().Visiable();
                m_WipeHandTrans[1].GetComponent<Image>().Visiable();
            }
        }

    }

    public override void ChargeChat()
    {
        // 一盆清水
        if (!GameDataManager.Instance.GetOpreationData("GetM5ChatBook")) return;
        // Each stage returns after starting its chat, so one call advances the story by at most
        // one step. A chat started here also closes every open pop-up.
        if (m_Chat.StartChat("21"))
        {
            UIRoot.Instance.CloseAllPop();
            return;
        }

        // 往事如烟
        if (!GameDataManager.Instance.GetOpreationData("WatchChat22"))
        {
            // Set before the delayed steps run, and the method returns at once.
            m_ChargeChat = false;
            m_Common.ShowBlackScreen(false);
            SoundManager.Instance.PlayBGM(SoundName.bgm_normalmemory);
            // After a 1 s black screen the book text screen is shown. 3 s later the memory object
            // appears, the black screen is removed and chat 22 starts, about 4 s in total.
            CoroutineManager.Instance.DelayStart(1f, () =>
            {
                m_Common.ShowBlackScreen(SpriteTextId.Book);

                CoroutineManager.Instance.DelayStart(3f, () =>
                {
                    m_MemoryGo.SetActive(true);
                    m_Common.HideBlackScreen();
                    m_Chat.StartChat("22");
                });
            });
            return;
        }
        // 人去楼空
        if (!GameDataManager.Instance.GetOpreationData("WatchChat23"))
        {
            // This stage undoes the memory stage: it restores the dream-scene music and hides the
            // memory object under the black screen before chat 23.
            m_ChargeChat = false;
            m_Common.ShowBlackScreen(false);
            CoroutineManager.Instance.DelayStart(1f, () =>
            {
                SoundManager.Instance.PlayBGM(SoundName.bgm_dreamscene);
                m_MemoryGo.SetActive(false);
                m_Common.HideBlackScreen();
                m_Chat.StartChat("23");
            });
            return;
        }

        // 最终结局章节限制
        if (GameDataManager.Instance.ChapterIndex < 4) return;

        // Chat 26 is only tried from chapter 4 on, and it takes priority over the ending.
        if (m_Chat.StartChat("26"))
        {
            return;
        }

        // 最终结局
        if (GameDataManager.Instance.m_IsEndTime)
        {
            m_MemoryGo.SetActive(true);
            // The callback is set after the chat is started, and it sends the game to Mission11
            // when this ending chat finishes.
            m_Chat.StartChat("37", false);
            m_Chat.SetFinishCallBack(() =>
            {
                GameManager.Instance.GoTo(MissionName.Mission11);
            });
        }
    }

    // 拨开杂草
    public void Btn_MoveGrass()
    {
        // The grass turns 45 degrees over 0.5 s and stops taking raycasts, so it can only be moved
        // once.
        m_FlowerDampImage.rectTransform.DORotate(new Vector3(0, 0, 45), 0.5f);
        m_FlowerDampImage.raycastTarget = false;
    }

    // 跪地
    public void M5Kneel()
    {
        // 重置位置
        m_BookTrans.anchoredPosition = Vector2.zero;
        // The book is reset before the sequence, so replaying the scene starts from the same pose.
        m_BookTrans.rotation = Quaternion.identity;

        // 脚步
        Sequence kneel = DOTween.Sequence()
            .Append(m_FootTrans[0].DOAnchorPosY(-87.5f, 1))
            .Insert(0.5f, m_FodImages[0].DOFade(1, 0.5f))
            .AppendCallback(() => SoundManager.Instance.PlayEffect(SoundName.effect_kneeldown))
            .Append(m_FootTrans[1].DOAnchorPosY(-87.5f, 1))
            .Insert(1.5f, m_FodImages[1].DOFade(1, 0.5f))
            .AppendCallback(() => SoundManager.Instance.PlayEffect(SoundName.effect_kneeldown))
            .AppendInterval(1)
            .Append(m_FootTrans[0].DOAnchorPosY(-317.5f, 1))
            .Insert(3, m_FodImages[0].DOFade(0, 0.5f))
            .Append(m_FootTrans[1].DOAnchorPosY(-317.5f, 1))
            .Insert(4, m_FodImages[1].DOFade(0, 0.5f))
            .Append(m_BookTrans.DOAnchorPos(new Vector2(154, 75), 1))
            .Insert(4.5F, m_BookTrans.DORotate(new Vector3(0, 0, -30), 0.5f))
            ;
    }

    // 擦拭双手
    public void M5WipeHand()
    {
        // 动画
        Sequence wipe = DOTween.Sequence()
            .Append(m_WipeHandTrans[1].DOAnchorPos(new Vector2(52, -26), 1))
            .Insert(0, m_WipeHandTrans[1].DORotate(new Vector3(0, 0, 30), 1))
            .Insert(0.5f, m_WipeHandTrans[0].DOAnchorPos(new Vector2(-75, -50), 0.5f))
            .Insert(0.5f, m_WipeHandTrans[0].DORotate(new Vector3(0, 0, -30), 0.5f))
            .AppendCallback(() =>
            {
                // worldPositionStays keeps the hand where it is on screen while making it follow
                // the rag's shake.
                m_WipeHandTrans[1].SetParent(m_RagTrans, true);
                m_RagTrans.GetComponent<Image>().Visiable();
                // The big rag is swapped for the small rag that moves with the hands.
                m_RagBigImage.InVisiable();
            })
            .Append(m_RagTrans.DOShakeRotation(1, 10f, 5, 90f).SetEase(Ease.Linear))
            .Insert(1, m_RagTrans.DOShakePosition(1, 20, 5, 90f, false).SetEase(Ease.Linear))
            .AppendCallback(() =>
            {
                // 擦拭双手
                m_WipeHandTrans[1].SetParent(m_RagTrans.parent, true);
                m_WipeHandTrans[0].SetParent(m_RagTrans, true);
                // Hand 1 returns to the rag's parent and hand 0 takes its place under the rag.
                // Moving the rag to the last sibling draws it over both hands.
                m_RagTrans.SetAsLastSibling();
            })
            .Append(m_RagTrans.DOShakeRotation(1, 10f, 5, 90f).SetEase(Ease.Linear))
            .Insert(2, m_RagTrans.DOShakePosition(1, 20, 5, 90f, false).SetEase(Ease.Linear))
            .Append(m_RagTrans.DOAnchorPos(new Vector2(-100, -330), 1))
            .Insert(3, m_RagTrans.DORotate(Vector3.zero, 1))
            .Insert(3, m_WipeHandTrans[1].DOAnchorPos(new Vector2(100, -430), 1))
            .Insert(3, m_WipeHandTrans[1].DORotate(Vector3.zero, 1))
            ;

    }

    // 洗手
    public void M5WashHand()
    {
        // The wipe hands are shown before washing starts; InitOperation shows them too when
        // washing is saved but wiping is not.
        m_WipeHandTrans[0].GetComponent<Image>().Visiable();
        m_WipeHandTrans[1].GetComponent<Image>().Visiable();

        // Both hands dip from 0 to 1 s, then the wash sound plays. Both shake from 1 to 2 s while
        // the lotus leaf shakes from 1 to 3 s, and the hands spread apart from 2 to 2.5 s. Hand 1
        // scrubs alone from 2.5 to 3.5 s. Then hand 0 is moved to the front and scrubs from 3.5 to
        // 4.5 s. The appended exit starts at 4.5 s, the end of the latest step, with both hands
        // leaving by 5.5 s.
        Sequence wash = DOTween.Sequence()
            .Append(m_WashVatHandTrans[0].DOAnchorPosY(-105, 1))
            .Insert(0, m_WashVatHandTrans[1].DOAnchorPosY(-105, 1))
            .Insert(0.5f, m_WashVatHandTrans[0].DORotate(new Vector3(-45, -10), 0.5f))
            .Insert(0.5f, m_WashVatHandTrans[1].DORotate(new Vector3(45, 20, 30), 0.5f))
            .AppendCallback(() => SoundManager.Instance.PlayEffect(SoundName.effect_washhand))
            .Append(m_WashVatHandTrans[0].DOShakeAnchorPos(1, 15, 5, 90f, false).SetEase(Ease.Linear))
            .Insert(1, m_WashVatHandTrans[1].DOShakeAnchorPos(1, 15, 5, 90f, false).SetEase(Ease.Linear))
            .Insert(1, m_WashVatHandTrans[0].DOShakeRotation(1, 5f, 5, 90f).SetEase(Ease.Linear))
            .Insert(1, m_WashVatHandTrans[1].DOShakeRotation(1, 5f, 5, 90f).SetEase(Ease.Linear))
            .Append(m_WashVatHandTrans[0].DOAnchorPosX(-25, 0.5f))
            .Insert(2, m_WashVatHandTrans[1].DOAnchorPosX(25, 0.5f))
            .Insert(1, m_LotusLeafTrans.DOShakeRotation(2, 10f, 5, 90f).SetEase(Ease.Linear))
            .Insert(2.5f, m_WashVatHandTrans[1].DOShakeAnchorPos(1, 20, 5, 90f, false).SetEase(Ease.Linear))
            .Insert(2.5f, m_WashVatHandTrans[1].DOShakeRotation(1, 5f, 5, 90f).SetEase(Ease.Linear))
            .InsertCallback(3.5f, () => m_WashVatHandTrans[0].SetAsLastSibling())
            .Insert(3.5f, m_WashVatHandTrans[0].DOShakeAnchorPos(1, 20, 5, 90f, false).SetEase(Ease.Linear))
            .Insert(3.5f, m_WashVatHandTrans[0].DOShakeRotation(1, 5f, 5, 90f).SetEase(Ease.Linear))
            .Append(m_WashVatHandTrans[0].DOAnchorPos(new Vector2(-100, -425), 1))
            .Insert(5, m_WashVatHandTrans[0].DORotate(Vector3.zero, 0.5f))
            .Insert(4.5f, m_WashVatHandTrans[1].DOAnchorPos(new Vector2(100, -425), 1))
            .Insert(5, m_WashVatHandTrans[1].DORotate(Vector3.zero, 0.5f))
            ;
    }

}
