/*
 * Base for every window: Init stores the manager and the name; Open activates the object and moves
 * it last among its siblings so it draws on top; Close only deactivates it.
 */
using UnityEngine;
using UnityEngine.Events;
public enum Depth
{
	Down,
	Mid,
	Top,
}

public class WindowBase : MonoBehaviour
{
	public Depth m_Depth;
	public WindowName m_WindowName { get; private set; }
	protected WindowManager m_manager { get; private set; }

	public virtual void Init(WindowManager manager, WindowName name)
	{
		m_manager = manager;
		m_WindowName = name;
	}

	public virtual void Open()
	{
		if (!gameObject.activeInHierarchy)
			gameObject.SetActive(true);
		transform.SetAsLastSibling();
	}

	public virtual void Close()
	{
		if (gameObject.activeInHierarchy)
			gameObject.SetActive(false);
	}

	public void Btn_CloseWindow()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_button);
		Close();
	}
}
