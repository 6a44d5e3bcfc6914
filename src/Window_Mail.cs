/*
 * Shows a mail popup with localized texts that spins in while scaling up from zero, and opens
 * AppConst.LikeUrl when its button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Window_Mail : WindowBase
{
    public Image m_AppriseTrigger;
    public Image m_CancelTrigger;

    public Text m_Title;
    public Text m_Text;

    public Text m_AppriseText;
    public Text m_CancelText;

    public RectTransform m_Trans;

    void Start()
    {
        m_Title.text = LanguageManager.Instance.GetText("2078");
        m_Text.text = LanguageManager.Instance.GetText("2079");
        m_AppriseText.SetText(TextID.BtnApprise);
        m_CancelText.SetText(TextID.Cancel);

        m_Trans.localScale = Vector3.zero;
        m_Trans.DOScale(Vector3.one, 1);
        // Three full turns (-1080 degrees) in one second, alongside the scale-up. Only when the
        // turn completes do both triggers accept clicks, so nothing can be pressed mid-animation.
        m_Trans.DORotate(new Vector3(0, 0, -1080), 1, RotateMode.LocalAxisAdd).OnComplete(() =>
        {
            m_AppriseTrigger.raycastTarget = m_CancelTrigger.raycastTarget = true;
        });
    }

    public void Btn_MailClick()
    {
        Application.OpenURL(AppConst.LikeUrl);
        // The popup closes right after the link is opened.
        Btn_CloseWindow();
    }
}
