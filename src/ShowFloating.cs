/*
 * On tap, shows the floating text m_TextId in the common window, which is fetched from
 * WindowManager each time.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShowFloating : MonoBehaviour, IPointerClickHandler
{
    public string m_TextId;

    public void OnPointerClick(PointerEventData eventData)
    {
        WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common).ShowFloatingText(m_TextId);
    }
}
