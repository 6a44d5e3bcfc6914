/*
 * Bundle identifiers passed to AssetBundleManager.LoadAsset, for example gamedatas for cost
 * tables.
 */
using UnityEngine;
public enum AssetBundleNames
{
	gamedatas,
	textures,
	prefabs,
	sounds,
	others,
}
