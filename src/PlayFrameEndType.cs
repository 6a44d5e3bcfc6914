/*
 * Three end options; None comes first and is the default value, 0.
 */
using UnityEngine;

public enum PlayFrameEndType
{
	None,
	Disable,
	Destroy
}
