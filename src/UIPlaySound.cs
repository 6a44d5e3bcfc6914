/*
 * Plays m_AudioClip through SoundManager each time the object is clicked or tapped.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPlaySound : MonoBehaviour, IPointerClickHandler {
    public AudioClip m_AudioClip;

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        SoundManager.Instance.PlayEffect(m_AudioClip);
    }
}
