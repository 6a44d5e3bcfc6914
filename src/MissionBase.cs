/*
 * Base for a mission screen: Init caches the manager and the shared chat and common windows and
 * initializes its pops and panels, Open brings it to the front and catches up chapter locks and
 * operation data, and Update calls ChargeChat every frame while m_ChargeChat is true.
 */
using UnityEngine;

public class MissionBase : MonoBehaviour
{
	public MissionName m_MissionName { get; protected set; }

	public Window_Chat m_Chat { get; protected set; }

	public Window_Common m_Common { get; protected set; }

	public MissionManager m_manager { get; protected set; }

	[HideInInspector]
	public ChapterOperationDatas[] m_OperationDatas;

	[HideInInspector]
	public ChapterLocks[] m_ChapterLocks;

	public bool m_CloseDestroy;

	public PopBase[] m_Pops;

	public PanelBase[] m_Panels;

	protected int m_ChapterIndex;

	internal bool m_ChargeChat;

	public virtual void Init(MissionManager Manager, MissionName Name)
	{
		m_manager = Manager;
		m_MissionName = Name;
		m_Common = WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common);
		m_Chat = WindowManager.Instance.GetWindow<Window_Chat>(WindowName.Window_Chat);
		// GetWindow returns null for a window never created, so the chat window is created here
		// and then hidden.
		if (m_Chat == null)
		{
			m_Chat = WindowManager.Instance.OpenWindow<Window_Chat>(WindowName.Window_Chat);
			m_Chat.gameObject.SetActive(false);
		}
		for (int i = 0; i < m_Pops.Length; i++)
		{
			m_Pops[i].Init();
		}
		for (int j = 0; j < m_Panels.Length; j++)
		{
			m_Panels[j].Init();
		}
	}

	public virtual void InitOperation()
	{
		// Handles only chapters not yet processed, capped by both the data length and the saved
		// chapter: starting from 0 with saved chapter 3 it initializes chapters 0 to 2, and a
		// later 5 adds 3 and 4; m_ChapterLocks needs an entry for each index reached.
		for (int i = m_ChapterIndex; i < m_OperationDatas.Length && i < GameDataManager.Instance.ChapterIndex; i++)
		{
			for (int j = 0; j < m_ChapterLocks[i].m_Locks.Length; j++)
			{
				m_ChapterLocks[i].m_Locks[j].Init();
			}
			for (int k = 0; k < m_OperationDatas[i].m_ChapterOperationDatas.Length; k++)
			{
				m_OperationDatas[i].m_ChapterOperationDatas[k].Init();
			}
		}
		m_ChapterIndex = GameDataManager.Instance.ChapterIndex;
	}

	public virtual void Open()
	{
		if (m_ChapterIndex != GameDataManager.Instance.ChapterIndex)
		{
			InitOperation();
		}
		// As the last sibling it draws over its siblings.
		transform.SetAsLastSibling();
		gameObject.SetActive(true);
		WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common).RefreshName();
		m_ChargeChat = true;
		AdManager.Instance.ShowAd();
	}

	public virtual void Close()
	{
		gameObject.SetActive(false);
		UIRoot.Instance.CloseAllPanel();
		UIRoot.Instance.CloseAllPop();
	}

	protected virtual void Update()
	{
		if (m_ChargeChat)
		{
			ChargeChat();
		}
	}

	public virtual void ChargeChat()
	{
	}

	public virtual void Btn_ClosePanel()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_button);
		UIRoot.Instance.ClosePanel();
	}

	public void Btn_GoToMission(int missionindex)
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_foot);
		GameManager.Instance.GoTo((MissionName)missionindex, true, null);
	}
}
