/*
 * Combination lock of sliding digits: each trigger click advances one digit through 0 to 7 and
 * back to 0, slides its item to match, and when the joined digits equal m_Key the lock opens and
 * stops taking clicks.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class M1Box : LockBase
{
	public Image[] m_Triggers;

	public RectTransform[] m_ItemTrans;

	public GameObject m_OpenGo;

	public GameObject m_SkipGo;

	public string m_Key = "2356";

	protected int[] m_myKey = new int[4];

	protected override void OpenInit()
	{
		base.OpenInit();
		m_OpenGo.SetActive(true);
		m_SkipGo.SetActive(false);
	}

	protected override void CloseInit()
	{
		base.CloseInit();
		for (int i = 0; i < m_Triggers.Length; i++)
		{
			// The local copy gives each listener its own index instead of the loop variable's
			// final value.
			int index = i;
			m_Triggers[index].GetComponent<Button>().onClick.AddListener(delegate
			{
				TriggerClick(index);
			});
			m_Triggers[i].raycastTarget = true;
		}
	}

	protected override void LockOpen()
	{
		base.LockOpen();
		for (int i = 0; i < m_Triggers.Length; i++)
		{
			m_Triggers[i].raycastTarget = false;
		}
		m_OpenGo.SetActive(true);
		m_SkipGo.SetActive(false);
		SoundManager.Instance.PlayEffect(SoundName.effect_opendoor);
	}

	public void TriggerClick(int index)
	{
		m_myKey[index] = (m_myKey[index] + 1) % 8;
		m_ItemTrans[index].DOComplete();
		// Digit 0 sits at x -94 and each step adds 26.5, so digit 7 sits at 91.5.
		m_ItemTrans[index].DOAnchorPosX(-94f + 26.5f * m_myKey[index], 0.1f);
		string stringKey = string.Empty;
		// Each digit is one character, so {1,0,7,3} joins to "1073".
		for (int i = 0; i < m_myKey.Length; i++)
		{
			stringKey += m_myKey[i];
		}
		if (stringKey.Equals(m_Key))
		{
			LockOpen();
		}
	}
}
