/*
 * Moves a UI chicken around and switches it between two child frame animations. Update sends it to
 * a random point inside the m_MinPos–m_MaxPos box at random intervals. Move tweens position and
 * scale together, while MoveAndEat and EatNow cancel the current tweens and stop the wandering for
 * good. Start caches the transform, the y span and the animations that every other method uses, so
 * it must run first.
 */
using DG.Tweening;
using UnityEngine;

public class ChickenControl : MonoBehaviour
{
    public Vector2 m_MaxPos;

    public Vector2 m_MinPos;

    /// <summary>
    /// Index 0 plays during a move and index 1 while eating, so at least two PlayFrameBySprites
    /// must exist among the children, in hierarchy order.
    /// </summary>
    private PlayFrameBySprites[] m_ChickenAnim;

    private float m_MaxValue;

    private float m_timer;

    /// <summary>
    /// Seconds between walk starts. MoveAndEat and EatNow set it to float.MaxValue, which m_timer
    /// never exceeds, so wandering stops permanently.
    /// </summary>
    private float m_moveCD = 1f;

    private RectTransform m_trans;

    private void Start()
    {
        this.m_trans = transform as RectTransform;
        this.m_MaxValue = this.m_MaxPos.y - this.m_MinPos.y;
        this.m_ChickenAnim = GetComponentsInChildren<PlayFrameBySprites>();
        // Restores the saved eating state on load, and the chosen spot depends on whether
        // ShovelM3Ground1 is also saved.
        if (GameDataManager.Instance.GetOpreationData("SetM3BeanPowder"))
        {
            if (GameDataManager.Instance.GetOpreationData("ShovelM3Ground1"))
            {
                this.EatNow(new Vector2(298f, 148f));
            }
            else
            {
                this.EatNow(new Vector2(548f, 106.5f));
            }
        }
    }

    private void Update()
    {
        this.m_timer += Time.deltaTime;
        if (this.m_timer > this.m_moveCD)
        {
            this.m_timer = 0f;
            // These are integer Random.Range overloads with an exclusive maximum. A walk takes 2
            // to 6 seconds, and the cooldown adds a 1 or 2 second rest after arrival.
            float walkTime = Random.Range(2, 7);
            this.m_moveCD = Random.Range(1, 3);
            this.m_moveCD += walkTime;
            Vector2 pos = new Vector2(Random.Range(this.m_MinPos.x, this.m_MaxPos.x), Random.Range(this.m_MinPos.y, this.m_MaxPos.y));
            this.Move(pos, walkTime);
        }
    }

    public Tweener Move(Vector2 pos, float moveTime)
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_chicken);
        this.m_ChickenAnim[1].Stop();
        this.m_ChickenAnim[1].m_PlayOnEnable = false;
        this.m_ChickenAnim[0].Play();
        this.m_ChickenAnim[0].m_PlayOnEnable = true;
        // Lower targets are drawn larger, with a scale from 1 at m_MinPos.y down to 0.7 at
        // m_MaxPos.y. For example, with y between 0 and 200, a target at y 100 gives 1 - 0.5 * 0.3
        // = 0.85.
        float scale = 1f - (pos.y - this.m_MinPos.y) / this.m_MaxValue * 0.3f;
        float facing = 0f;
        // A target to the right flips x scale negative at once, and the scale tween keeps the same
        // sign so the flip isn't undone.
        if (pos.x - this.m_trans.anchoredPosition.x > 0f)
        {
            facing = -1f;
            this.m_trans.localScale = new Vector3(-Mathf.Abs(this.m_trans.localScale.x), this.m_trans.localScale.y, this.m_trans.localScale.z);
        }
        else
        {
            facing = 1f;
            this.m_trans.localScale = new Vector3(Mathf.Abs(this.m_trans.localScale.x), this.m_trans.localScale.y, this.m_trans.localScale.z);
        }
        this.m_trans.DOAnchorPos(pos, moveTime, false).OnComplete(delegate
        {
            this.m_ChickenAnim[0].Stop();
            this.m_ChickenAnim[0].m_PlayOnEnable = false;
        }).SetEase(Ease.Linear);
        // Returns the scale tween, which lasts as long as the position tween, so callers can hook
        // completion without replacing the position tween's OnComplete.
        return this.m_trans.DOScale(new Vector3(scale * facing, scale, scale), moveTime).SetEase(Ease.Linear);
    }

    public void MoveAndEat(Vector2 pos, float moveTime)
    {
        this.m_trans.DOKill(false);
        this.m_moveCD = float.MaxValue;
        this.Move(pos, moveTime).OnComplete(delegate
        {
            this.m_ChickenAnim[1].Play();
            this.m_ChickenAnim[1].m_PlayOnEnable = true;
        });
    }

    public void EatNow(Vector2 pos)
    {
        this.m_trans.DOKill(false);
        this.m_moveCD = float.MaxValue;
        this.m_trans.anchoredPosition = pos;
        this.m_ChickenAnim[1].Play();
        this.m_ChickenAnim[1].m_PlayOnEnable = true;
        SoundManager.Instance.PlayEffect(SoundName.effect_chickenpeck);
    }
}
