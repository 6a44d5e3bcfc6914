using System;
using UnityEngine;

/// <summary>
/// Serialised holder so the inspector can edit one operation array per chapter.
/// </summary>
[Serializable]
public class ChapterOperationDatas
{
	public OperationBase[] m_ChapterOperationDatas;
}
