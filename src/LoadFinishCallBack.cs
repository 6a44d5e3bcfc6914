/*
 * Callback that receives the loaded asset as a UnityEngine.Object.
 */
using UnityEngine;

public delegate void LoadFinishCallBack(Object Asset);
