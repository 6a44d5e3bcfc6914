/*
 * Two modes: Forward is the default value 0, and PingPong is 1.
 */
using UnityEngine;

public enum PlayFrameType
{
	Forward,
	PingPong
}
