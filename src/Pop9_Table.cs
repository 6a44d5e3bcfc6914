/*
 * Drives a table pop with a sliding painting and three shadow figures. Init builds a paint tween
 * and three paused animation sequences, then shows the figures whose placement flags are already
 * saved. Btn_MovePaint has two paths. If a shadow item is selected in the bag, it saves that
 * item's flag, uses the item and plays the figure's sequence once it has faded in. Otherwise it
 * toggles the painting up and down. Btn_Play replays a figure's sequence, and Close pauses all of
 * them.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Pop9_Table : PopBase {
    public Image[] m_ShadowImages;
    public RectTransform m_PaintTrans;
    Tweener m_PaintTweener;
    /// <summary>
    /// The bag window is fetched once in Init and then used to check and consume the selected item.
    /// </summary>
    Window_Bag m_Bag;
    /// <summary>
    /// True after the painting has been played forward to y 325; it flips on every toggle.
    /// </summary>
    bool m_UpPaint;
    RectTransform[] m_ShadowTrans = new RectTransform[3];
    Sequence[] m_ShadowMove = new Sequence[3];
    
    public override void Init(params string[] paramters)
    {
        base.Init(paramters);
        // The tween is kept alive and paused so it can be played forward to y 325 and back as many
        // times as needed.
        m_PaintTweener = m_PaintTrans.DOAnchorPosY(325, 0.5f).SetAutoKill(false).Pause();
        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        m_ShadowTrans[0] = m_ShadowImages[0].rectTransform;
        m_ShadowTrans[1] = m_ShadowImages[1].rectTransform;
        m_ShadowTrans[2] = m_ShadowImages[2].rectTransform;
        // Each figure's sequence bobs on y for the whole run while x moves through linear
        // segments. At the start of each segment, a callback mirrors or restores the horizontal
        // scale and a rotation wobble begins. Here segments start at 0, 5, 8 and 10 s. The last
        // ends at 10 + 3 = 13 s, matching the y bob of 26 loops of 0.5 s.
        m_ShadowMove[0] = DOTween.Sequence()
            .Insert(0, m_ShadowTrans[0].DOAnchorPosY(40, 0.5f).SetLoops(26,LoopType.Yoyo))
            .Insert(0, m_ShadowTrans[0].DOAnchorPosX(-10, 5f).SetEase(Ease.Linear))
            .InsertCallback(0, () => { m_ShadowTrans[0].localScale = new Vector3(-1, 1, 1); })
            .Insert(0, m_ShadowTrans[0].DORotate(new Vector3(0, 0, 15), 0.5f).SetLoops(10, LoopType.Yoyo))
            .Insert(5, m_ShadowTrans[0].DOAnchorPosX(-70, 3f).SetEase(Ease.Linear))
            .InsertCallback(5, () => { m_ShadowTrans[0].localScale = Vector3.one; })
            .Insert(5, m_ShadowTrans[0].DORotate(new Vector3(0, 0, -15), 0.5f).SetLoops(6, LoopType.Yoyo))
            .Insert(8, m_ShadowTrans[0].DOAnchorPosX(-30, 2f).SetEase(Ease.Linear))
            .InsertCallback(8, () => { m_ShadowTrans[0].localScale = new Vector3(-1, 1, 1); })
            .Insert(8, m_ShadowTrans[0].DORotate(new Vector3(0, 0, 15), 0.5f).SetLoops(4, LoopType.Yoyo))
            .InsertCallback(10, () => { m_ShadowTrans[0].localScale = Vector3.one; })
            .Insert(10, m_ShadowTrans[0].DORotate(new Vector3(0, 0, -15), 0.5f).SetLoops(6, LoopType.Yoyo))
            .Insert(10, m_ShadowTrans[0].DOAnchorPosX(-90, 3f).SetEase(Ease.Linear))
            .SetAutoKill(false)
            .Pause();
        // Segments start at 0, 3, 5 and 9 s; the last ends at 9 + 1 = 10 s, matching 20 y loops of
        // 0.5 s.
        m_ShadowMove[1] = DOTween.Sequence()
            .Insert(0, m_ShadowTrans[1].DOAnchorPosY(-55, 0.5f).SetLoops(20, LoopType.Yoyo))
            .Insert(0, m_ShadowTrans[1].DOAnchorPosX(-50, 3f).SetEase(Ease.Linear))
            .InsertCallback(0, () => { m_ShadowTrans[1].localScale = new Vector3(-1, 1, 1); })
            .Insert(0, m_ShadowTrans[1].DORotate(new Vector3(0, 0, 15), 0.5f).SetLoops(6, LoopType.Yoyo))
            .Insert(3, m_ShadowTrans[1].DOAnchorPosX(-90, 2f).SetEase(Ease.Linear))
            .InsertCallback(3, () => { m_ShadowTrans[1].localScale = Vector3.one; })
            .Insert(3, m_ShadowTrans[1].DORotate(new Vector3(0, 0, -15), 0.5f).SetLoops(4, LoopType.Yoyo))
            .InsertCallback(5, () => { m_ShadowTrans[1].localScale = new Vector3(-1, 1, 1); })
            .Insert(5, m_ShadowTrans[1].DORotate(new Vector3(0, 0, 15), 0.5f).SetLoops(8, LoopType.Yoyo))
            .Insert(5f, m_ShadowTrans[1].DOAnchorPosX(-10, 4f).SetEase(Ease.Linear))
            .InsertCallback(9, () => { m_ShadowTrans[1].localScale = Vector3.one; })
            .Insert(9, m_ShadowTrans[1].DORotate(new Vector3(0, 0, -15), 0.5f).SetLoops(2, LoopType.Yoyo))
            .Insert(9, m_ShadowTrans[1].DOAnchorPosX(-30, 1f).SetEase(Ease.Linear))
            .SetAutoKill(false)
            .Pause();
        // Segments start at 0, 2, 3 and 7 s; the last ends at 7 + 3 = 10 s, again matching 20 y
        // loops of 0.5 s.
        m_ShadowMove[2] = DOTween.Sequence()
           .Insert(0, m_ShadowTrans[2].DOAnchorPosY(135, 0.5f).SetLoops(20, LoopType.Yoyo))
           .Insert(0, m_ShadowTrans[2].DOAnchorPosX(-70, 2f).SetEase(Ease.Linear))
           .InsertCallback(0, () => { m_ShadowTrans[2].localScale = new Vector3(-1, 1, 1); })
           .Insert(0, m_ShadowTrans[2].DORotate(new Vector3(0, 0, 15), 0.5f).SetLoops(4, LoopType.Yoyo))
           .Insert(2, m_ShadowTrans[2].DOAnchorPosX(-90, 1f).SetEase(Ease.Linear))
           .InsertCallback(2, () => { m_ShadowTrans[2].localScale = Vector3.one; })
           .Insert(2, m_ShadowTrans[2].DORotate(new Vector3(0, 0, -15), 0.5f).SetLoops(2, LoopType.Yoyo))
           .Insert(3, m_ShadowTrans[2].DOAnchorPosX(-10, 4f).SetEase(Ease.Linear))
           .InsertCallback(3, () => { m_ShadowTrans[2].localScale = new Vector3(-1, 1, 1); })
           .Insert(3, m_ShadowTrans[2].DORotate(new Vector3(0, 0, 15), 0.5f).SetLoops(8, LoopType.Yoyo))
           .Insert(7, m_ShadowTrans[2].DOAnchorPosX(-70, 3f).SetEase(Ease.Linear))
           .InsertCallback(7, () => { m_ShadowTrans[2].localScale = Vector3.one; })
           .Insert(7, m_ShadowTrans[2].DORotate(new Vector3(0, 0, -15), 0.5f).SetLoops(6, LoopType.Yoyo))
           .SetAutoKill(false)
           .Pause();
        // The flags are named SetM9Shadow1 to SetM9Shadow3, so index i reads flag i + 1.
        for (int i = 0;i<3;i++)
        {
            if(GameDataManager.Instance.GetOpreationData("SetM9Shadow"+(i+1)))
            {
                m_ShadowImages[i].Visiable(true);
            }
        }
    }

    public override void Close()
    {
        base.Close();
        for(int i =0;i<m_ShadowMove.Length;i++)
        {
            // Pausing keeps each sequence alive, because they are built with auto-kill off, so
            // Btn_Play can restart it later.
            m_ShadowMove[i].Pause();
        }
    }

    public void Btn_MovePaint()
    {
       // The three shadow items are checked in order; the first one found selected is placed and
       // the rest of the chain is skipped.
       if(m_Bag.IsSelect("M9Shadow1"))
        {
            GameDataManager.Instance.SaveOperationData("SetM9Shadow1");
            m_Bag.UseItem(true);
            // The figure's sequence starts only after the tween returned by Show completes.
            m_ShadowImages[0].Show(true).OnComplete(() => { m_ShadowMove[0].Play(); });
            SoundManager.Instance.PlayEffect(SoundName.effect_playshadow);

        }
        else if(m_Bag.IsSelect("M9Shadow2"))
        {
            GameDataManager.Instance.SaveOperationData("SetM9Shadow2");
            m_Bag.UseItem(true);
            m_ShadowImages[1].Show(true).OnComplete(() => { m_ShadowMove[1].Play(); });
            SoundManager.Instance.PlayEffect(SoundName.effect_playshadow);
        }
        else if (m_Bag.IsSelect("M9Shadow3"))
        {
            GameDataManager.Instance.SaveOperationData("SetM9Shadow3");
            m_Bag.UseItem(true);
            m_ShadowImages[2].Show(true).OnComplete(() => { m_ShadowMove[2].Play(); });
            SoundManager.Instance.PlayEffect(SoundName.effect_playshadow);
        }
        else
        {
            // With no shadow item selected, the click toggles the painting: the first toggle plays
            // it forward to y 325, and the next plays it back.
            if (m_UpPaint)
            {
                m_PaintTweener.PlayBackwards();
            }
            else
            {
                m_PaintTweener.PlayForward();
            }

            m_UpPaint = !m_UpPaint;
        }
     
    }

    public void Btn_Play(int index)
    {
        // Restart replays the sequence from the beginning even if it is mid-run; index must be 0,
        // 1 or 2.
        m_ShadowMove[index].Restart();
        SoundManager.Instance.PlayEffect(SoundName.effect_playshadow);
    }


}
