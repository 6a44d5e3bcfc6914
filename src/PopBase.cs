/*
 * Base for a pop opened through the mission manager; setting m_IsOver true while active closes
 * UIRoot's newest pop, and m_ShowFg turns the pop foreground and mask on or off.
 */
using UnityEngine;

public class PopBase : MonoBehaviour
{
	public bool m_IsOver
	{
		set
		{
			if (value && gameObject.activeInHierarchy)
			{
				UIRoot.Instance.ClosePop();
			}
		}
	}

	public bool m_ShowFg = true;

	public virtual void Init(params string[] paramters)
	{
	}

	public virtual void Btn_Open()
	{
		MissionManager.Instance.OpenPop(this);
	}

	public virtual void Open()
	{
		transform.SetAsLastSibling();
		gameObject.SetActive(true);
	}

	public virtual void Close()
	{
		gameObject.SetActive(false);
	}

	public virtual void MakeLockOpen()
	{
	}
}
