/*
 * Controls one leaf image that belongs to a Pop2_Tree. The overload taking the tree must run
 * first, because it caches the transform and image that the other overloads use. The overload
 * taking only a position places the leaf still, while the one taking a time drops it in. A click,
 * or a call to Recycle, stops its tweens and hides it, then hands it back to the tree through
 * AddUnUsedLeaves. Hovering over it while the tree's broom is selected asks the tree to clear its
 * leaves.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemLeaves : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
    private Image m_Trigger;
    private Pop2_Tree m_popTree;
    private RectTransform m_trans;
    
    public void Init(Pop2_Tree Tree)
    {
        m_popTree = Tree;
        m_trans = transform as RectTransform;
        m_Trigger = GetComponent<Image>();
    }

    public void Init(Vector2 Pos)
    {
        m_trans.anchoredPosition = Pos;
        float scale = Random.Range(0.5f, 1f);
        m_trans.localScale = new Vector3(scale, scale, scale);
        m_trans.Rotate(new Vector3(0, 0, Random.Range(0, 360)));

        m_Trigger.raycastTarget = true;
    }

    /// <summary>
    /// Starts the leaf at y 261 and tweens it linearly down to Pos.y over Time seconds while it
    /// spins without end. It becomes clickable only when the fall ends, and the DOKill there also
    /// stops the spin.
    /// </summary>
    public void Init(Vector2 Pos, float Time)
    {
        m_Trigger.color = Color.white;
        m_trans.SetAsLastSibling();
        m_trans.anchoredPosition = new Vector2(Pos.x, 261f);
        float scale = Random.Range(0.5f, 1f);
        m_trans.localScale = new Vector3(scale, scale, scale);
        scale = Random.Range(0.5f, scale);

        m_trans.DOAnchorPosY(Pos.y, Time).SetEase(Ease.Linear).OnComplete(() => {
            m_Trigger.raycastTarget = true;
            m_trans.DOKill();
        });
        m_trans.DORotate(new Vector3(0, 0, -360), Random.Range(5, 10), RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
    }

    public void Recycle()
    {
        m_trans.DOKill();
        m_Trigger.Hide().OnComplete(() => {
            m_popTree.AddUnUsedLeaves(this);
        });
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        m_trans.DOKill();
        m_Trigger.Hide().OnComplete(() => {
            m_popTree.AddUnUsedLeaves(this);
        });
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (m_popTree.m_SelectBroom)
        {
            m_popTree.ClearLeaves();
        }
    }
}
