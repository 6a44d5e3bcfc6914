/*
 * Base for a panel; Btn_Open goes through UIRoot's panel stack, where m_IsDrakOpenClose picks a
 * dark fade for opening or closing.
 */
using UnityEngine;

public class PanelBase : MonoBehaviour
{
	public bool m_IsOver
	{
		set
		{
			if (value && gameObject.activeInHierarchy)
			{
				UIRoot.Instance.ClosePanel();
			}
		}
	}

	public bool[] m_IsDrakOpenClose = new bool[2];

	public virtual void Btn_Open()
	{
		UIRoot.Instance.OpenPanel(this);
	}

	public virtual void Init()
	{
	}

	public virtual void Open()
	{
		gameObject.SetActive(true);
	}

	public virtual void Close()
	{
		gameObject.SetActive(false);
	}
}
