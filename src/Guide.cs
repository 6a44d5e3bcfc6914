/*
 * The tutorial mask: InitClick darkens the screen but for a round hole at a UI position, with a
 * finger tapping on it. A click in the hole hides the mask, saves the step's key (when it has
 * one) and runs the step's callback. While it shows, the current mission does not check its
 * chats and guide steps, as while a chat shows.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Guide : MonoBehaviour, IPointerClickHandler
{
    public RectTransform m_HoleTrans;

    public RectTransform m_FingerTrans;

    public Image m_FingerImage;

    internal Tween m_Tweener;

    private float m_Radius;

    private string m_Key;

    private Action m_CallBack;

    public void Init()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// guideType 0 taps the finger on the hole; other types leave the finger's tween to the
    /// caller.
    /// </summary>
    public void InitClick(Vector2 pos, float radius, string key, Action callback, int guideType)
    {
        m_Radius = radius;
        m_Key = key;
        m_CallBack = callback;
        m_HoleTrans.anchoredPosition = pos;
        m_HoleTrans.sizeDelta = new Vector2(radius * 2f, radius * 2f);
        m_FingerTrans.DOKill();
        m_FingerTrans.anchoredPosition = pos;
        m_FingerTrans.localScale = Vector3.one;
        m_FingerImage.color = Color.white;
        if (guideType == 0)
        {
            m_Tweener = m_FingerTrans.DOScale(new Vector3(0.8f, 0.8f, 1f), 0.5f).SetLoops(-1, LoopType.Yoyo);
        }
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        if (MissionManager.Instance.m_MissionNow != null)
        {
            MissionManager.Instance.m_MissionNow.m_ChargeChat = false;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Vector2 local;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, eventData.position, null, out local);
        if (Vector2.Distance(local, m_HoleTrans.anchoredPosition) > m_Radius)
        {
            return;
        }
        m_FingerTrans.DOKill();
        if (m_Tweener != null)
        {
            m_Tweener.Kill();
        }
        gameObject.SetActive(false);
        if (!string.IsNullOrEmpty(m_Key))
        {
            GameDataManager.Instance.SavePurchaseInfo(m_Key);
        }
        if (MissionManager.Instance.m_MissionNow != null)
        {
            MissionManager.Instance.m_MissionNow.m_ChargeChat = true;
        }
        if (m_CallBack != null)
        {
            m_CallBack();
        }
    }
}
