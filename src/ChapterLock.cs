/*
 * Init applies the serialized raycast flag and color, transparent by default, to one image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ChapterLock
{
	public Image m_Trigger;

	public bool m_RayCast;

	public Color m_Color = new Color(1f, 1f, 1f, 0f);

	public void Init()
	{
		m_Trigger.raycastTarget = m_RayCast;
		m_Trigger.color = m_Color;
	}
}
