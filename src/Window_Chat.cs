/*
 * Plays a dialogue paragraph line by line. StartChat loads the line ids, skips the paragraph if it
 * was already watched, opens the window and starts DelayStart. DelayStart resets the view and
 * shows the first line after one frame. Each click then finishes the current line's typing, shows
 * the next line through SetContentText, or closes after the last line.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Window_Chat : WindowBase
{
    public GameObject[] m_ChGo;
    public Text m_ChNameText;
    public Text m_ContentText;
    public RectTransform m_MaskTrans;
    public RectTransform m_ChParent;
    public RectTransform m_CursorTrans;
    public RectTransform m_ChNameBgTrans;

    private string[] m_ChatsId;
    private string m_ParagraphId;
    private int m_NowIndex = 0;
    private int m_LastChPicIndex;
    private bool m_IsTypeWord = false;
    private bool m_IsBegin = false;
    private bool m_IsSave = false;

    private float m_PerWordSpeed = 0.05f;

    private System.Action m_FinishedCallBack;

    public override void Init(WindowManager manager, WindowName name)
    {
        base.Init(manager, name);

        // Built once, paused, and with auto-kill off, so DelayStart and Close can resume and pause
        // the same looping cursor bob in every chat.
        m_CursorTrans.DOAnchorPosY(-50, 0.5f).SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();

        //适配刘海屏
        if (UIRoot.Instance.m_MatchHeight)
        {
            m_MaskTrans.sizeDelta = UIRoot.Instance.m_FullScreenSize;
        }
    }

    public bool StartChat(string ParagraphId, bool Save = true)
    {
        // Returns false without opening for an unknown paragraph or one already watched.
        if (!GameDataManager.Instance.m_ChatParagraphDic.TryGetValue(ParagraphId, out m_ChatsId))
        {
            return false;
        }

        if (GameDataManager.Instance.GetOpreationData("WatchChat" + ParagraphId))
        {
            return false;
        }

        Open();
        if (m_LastChPicIndex != -1)
        {
            m_ChGo[m_LastChPicIndex].SetActive(false);
        }
        m_LastChPicIndex = -1;
        m_ParagraphId = ParagraphId;
        // The callback is cleared here, so SetFinishCallBack must be called after StartChat.
        m_FinishedCallBack = null;
        m_IsSave = Save;
        StartCoroutine(DelayStart());

        MissionManager.Instance.m_MissionNow.m_ChargeChat = false;
        return true;
    }

    public void SetFinishCallBack(System.Action FinishedCallBack)
    {
        m_FinishedCallBack = FinishedCallBack;
    }

    private void SetContentText()
    {
        // Each chat info entry holds the speaker's text key at index 0 and the portrait index, as
        // a string, at index 1.
        string name = GameDataManager.Instance.m_ChatInfoDic[m_ChatsId[m_NowIndex]][0];
        string chName = LanguageManager.Instance.GetText(name);
        string content = LanguageManager.Instance.GetText(m_ChatsId[m_NowIndex]);
        var chPicIndex = int.Parse(GameDataManager.Instance.m_ChatInfoDic[m_ChatsId[m_NowIndex]][1]);

        if (chPicIndex != m_LastChPicIndex)
        {
            if (m_LastChPicIndex != -1)
            {
                m_ChGo[m_LastChPicIndex].SetActive(false);
            }
            m_ChGo[chPicIndex].SetActive(true);
            m_LastChPicIndex = chPicIndex;
        }
        
        m_ChNameText.text = chName;
        // Adds 40 units of padding, so a 120-wide name gives a 160-wide background.
        float chNameWidth = m_ChNameText.preferredWidth + 40;
        m_ChNameBgTrans.DOSizeDelta(new Vector2(chNameWidth, m_ChNameBgTrans.sizeDelta.y), 0.25f);

        m_ContentText.text = string.Empty;
        // Typing time scales with length at 0.05 s per character, so 40 characters take 2 s.
        m_ContentText.DOText(content, m_PerWordSpeed * content.Length).OnComplete(()=> 
        {
            m_IsTypeWord = false;
        });
        m_IsTypeWord = true;

        // Now points at the next line. Btn_ContentClick closes once it reaches the end of
        // m_ChatsId.
        m_NowIndex++;
    }

    public override void Close()
    {
        m_IsBegin = false;
        m_CursorTrans.DOPause();
        // The watched flag is only saved when the chat was started with Save, and before the
        // callback runs after the window closes, so a callback may start the next chat.
        MissionManager.Instance.m_MissionNow.m_ChargeChat = true;
        base.Close();
        if (m_IsSave)
        {
            GameDataManager.Instance.SaveOperationData("WatchChat" + m_ParagraphId);
        }
        if (m_FinishedCallBack != null)
        {
            m_FinishedCallBack();
        }
    }

    public void Btn_ContentClick()
    {
        // Clicks are ignored until DelayStart has shown the first line, and again after Close.
        if (!m_IsBegin)
        {
            return;
        }

        SoundManager.Instance.PlayEffect(SoundName.effect_button);
        if (m_IsTypeWord)
        {
            // Completing the tween fills in the text at once and runs its OnComplete, which clears
            // m_IsTypeWord.
            m_ContentText.DOComplete();
        }
        else if (m_NowIndex >= m_ChatsId.Length)
        {
            Close();
        }
        else
        {
            SetContentText();
        }
    }

    IEnumerator DelayStart()
    {
        m_CursorTrans.DOPlayForward();
        m_ChNameText.text = m_ContentText.text = string.Empty;
        m_NowIndex = 0;
        m_ChNameBgTrans.DOKill();
        m_ChNameBgTrans.sizeDelta = new Vector2(0, m_ChNameBgTrans.sizeDelta.y);
        // Waits one frame, while m_IsBegin is still false, before the first line.
        yield return 1;

        SetContentText();
        m_IsBegin = true;
    }
}
