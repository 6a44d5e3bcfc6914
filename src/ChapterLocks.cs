/*
 * Serializable group of ChapterLock entries; MissionBase keeps one per chapter index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ChapterLocks
{
	public ChapterLock[] m_Locks;
}
