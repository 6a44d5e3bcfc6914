/*
 * Creates each window once from its prefab and keeps it by WindowName. Init starts async loads of
 * every WindowName prefab into a cache. OpenWindow instantiates a window on first use, parents it
 * under the UIRoot panel for its depth and calls Open every time, while GetWindow only looks up
 * windows already created.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindowManager : MonoBehaviour
{
	public static WindowManager Instance { get; private set; }

	private Dictionary<WindowName, WindowBase> m_windowDic = new Dictionary<WindowName, WindowBase>();

	private Dictionary<string, GameObject> m_WindowPrefabDic = new Dictionary<string, GameObject>();

	public void Init()
	{
		Instance = this;
		LoadFinishCallBack callback = delegate(Object asset)
		{
			lock (m_WindowPrefabDic)
			{
				// A prefab already added by a synchronous load in OpenWindow is skipped, which
				// avoids a duplicate-key exception.
				if (m_WindowPrefabDic.ContainsKey(asset.name))
				{
					return;
				}
				m_WindowPrefabDic.Add(asset.name, asset as GameObject);
			}
		};
		string[] names = System.Enum.GetNames(typeof(WindowName));
		for (int i = 0; i < names.Length; i++)
		{
			StartCoroutine(AssetBundleManager.Instance.LoadAssetAsync<GameObject>(AssetBundleNames.prefabs, names[i], callback));
		}
	}

	public T OpenWindow<T>(WindowName name) where T : WindowBase
	{
		if (!m_windowDic.TryGetValue(name, out var value))
		{
			GameObject prefab;
			lock (m_WindowPrefabDic)
			{
				if (!m_WindowPrefabDic.TryGetValue(name.ToString(), out prefab))
				{
					// This falls back to a synchronous load when the async preload has not yet
					// delivered this prefab.
					prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, name.ToString());
					if (prefab == null)
					{
						Debug.LogError(AppConst.WindowPath + "下不存在窗口预制体" + name.ToString());
						return null;
					}
					m_WindowPrefabDic.Add(name.ToString(), prefab);
				}
			}
			value = Object.Instantiate(prefab).GetComponent<WindowBase>();
			value.transform.SetParent(UIRoot.Instance.m_WindowPanels[(int)value.m_Depth], worldPositionStays: false);
			m_windowDic.Add(name, value);
			value.Init(this, name);
		}
		value.Open();
		return (T)value;
	}

	public void CloseWindow(WindowName name)
	{
		if (!m_windowDic.TryGetValue(name, out var value))
		{
			Debug.LogError("不存在可关闭窗口：" + name);
		}
		else
		{
			value.Close();
		}
	}

	public T GetWindow<T>(WindowName name) where T : WindowBase
	{
		if (!m_windowDic.TryGetValue(name, out var value))
		{
			// Closed windows stay in the dictionary, so this returns null only for windows never
			// created.
			Debug.LogWarning("不存在已打开窗口：" + name);
			return null;
		}
		return (T)value;
	}
}
