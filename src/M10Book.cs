/*
 * Plays a page flip in a book popup. Each button hides the page image on one side, shows that
 * slot's two scroll images for 0.1 s each, then shows the matching page on the other side, with a
 * sound. The index picks the same slot in all four arrays, so the arrays must line up one-to-one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class M10Book : BagPopBase
{
    public Image[] m_LeftBookImages, m_LeftScroolImages, m_RightBookImages, m_RightScroolImages;

    /// <summary>
    /// Holds the running flip so that the next click can finish it before starting another.
    /// </summary>
    private Sequence m_Tweener;

    public void Btn_LeftPage(int index)
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_book);
        // Stops the page from taking clicks while it flips; the sequence's final callback turns
        // clicks on for the page that ends up showing.
        m_LeftBookImages[index].raycastTarget = false;
        // Jumps the previous flip to its end state and runs its callbacks, so its page is left
        // visible and clickable before the new sequence starts.
        m_Tweener.Complete(true);
        m_Tweener = DOTween.Sequence()
            .Append(m_LeftBookImages[index].DOFade(0, 0))
            .Append(m_LeftScroolImages[index].DOFade(1, 0))
            .AppendInterval(0.1f)
            .Append(m_LeftScroolImages[index].DOFade(0, 0))
            .Append(m_RightScroolImages[index].DOFade(1, 0))
            .AppendInterval(0.1f)
            .Append(m_RightScroolImages[index].DOFade(0, 0))
            .Append(m_RightBookImages[index].DOFade(1, 0)).AppendCallback(() =>
            {
                m_RightBookImages[index].raycastTarget = true;
            });
    }

    /// <summary>
    /// Mirror of Btn_LeftPage: it goes right book, right scroll, left scroll, left book.
    /// </summary>
    public void Btn_RightPage(int index)
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_book);
        m_RightBookImages[index].raycastTarget = false;
        m_Tweener.Complete(true);
        m_Tweener = DOTween.Sequence()
            .Append(m_RightBookImages[index].DOFade(0, 0))
            .Append(m_RightScroolImages[index].DOFade(1, 0))
            .AppendInterval(0.1f)
            .Append(m_RightScroolImages[index].DOFade(0, 0))
            .Append(m_LeftScroolImages[index].DOFade(1, 0))
            .AppendInterval(0.1f)
            .Append(m_LeftScroolImages[index].DOFade(0, 0))
            .Append(m_LeftBookImages[index].DOFade(1, 0)).AppendCallback(() =>
            {
                m_LeftBookImages[index].raycastTarget = true;
            });
    }
}
