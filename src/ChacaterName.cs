/*
 * Character identifiers; values follow declaration order, so XXYNormal is 0.
 */
using UnityEngine;

public enum ChacaterName
{
	XXYNormal,
	XXYDemon,
	BaiHu
}
