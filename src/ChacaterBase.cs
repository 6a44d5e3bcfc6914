/*
 * Adds each frame's elapsed seconds to a timer that subclasses read and reset.
 */
using UnityEngine;

public class ChacaterBase : MonoBehaviour
{
    public ChacaterName m_ChacaterName;

    protected float m_timer;

    protected virtual void Update() {
        this.m_timer += Time.deltaTime;
    }
}
