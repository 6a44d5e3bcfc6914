/*
 * Sets each tail rocking in an endless punch rotation, then pauses and resumes those tweens as the
 * object is disabled and enabled.
 */
using UnityEngine;
using DG.Tweening;

public class ChBaiHu : ChacaterBase
{
    public RectTransform[] m_TailTrans;

    void Start() {
        for (int i = 0; i < m_TailTrans.Length; i++) {
            // Auto-kill is off so the looping tween survives pausing and replaying; the integer
            // Random.Range excludes its maximum, giving 10 to 19 degrees and a duration of 4 or 5
            // seconds.
            m_TailTrans[i].DOPunchRotation(new Vector3(Random.Range(10, 20), Random.Range(2, 5), Random.Range(2, 4)), Random.Range(4, 6), 0, 1).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
        }
    }

    void OnEnable() {
        for (int i = 0; i < m_TailTrans.Length; i++) {
            m_TailTrans[i].DOPlayForward();
        }

    }
    void OnDisable() {
        for (int i = 0; i < m_TailTrans.Length; i++) {
            m_TailTrans[i].DOPause();
        }
    }
}
