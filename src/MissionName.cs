/*
 * Declaration order is not numeric: Mission7, which Window_Tips checks, has the value 3.
 */
using UnityEngine;

public enum MissionName
{
	Mission1,
	Mission6,
	Mission2,
	Mission7,
	Mission3,
	Mission8,
	Mission5,
	Mission10,
	Mission4,
	Mission9,
	Mission11,
	Mission12,
	Mission13,
	Mission14,
	Mission15,
	Mission16
}
