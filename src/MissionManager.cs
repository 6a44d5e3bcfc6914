/*
 * Owns the mission and popup objects placed under UIRoot's panels. Init starts an async preload of
 * a prefab named after each MissionName value, and StartMission uses that cache or loads the
 * prefab synchronously when it is not there yet. Missions are instantiated once per name and
 * reused, unless m_CloseDestroy makes closing destroy them; m_MissionNow holds the open one. Bag
 * popups are cached by name and other popups by object name, and Clear destroys all instances
 * while keeping the prefab cache.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissionManager : MonoBehaviour
{
    Dictionary<string, BagPopBase> m_BagPopDic = new Dictionary<string, BagPopBase>();
    Dictionary<MissionName, MissionBase> m_MissionDic = new Dictionary<MissionName, MissionBase>();
    Dictionary<string, PopBase> m_PopDic = new Dictionary<string, PopBase>();
    Dictionary<string, GameObject> m_MissionPrefabDic = new Dictionary<string, GameObject>();

    public RectTransform m_MissionPanel { get; private set; }
    public RectTransform m_PopPanel { get; private set; }

    public static MissionManager Instance { get; private set; }
    public MissionBase m_MissionNow { get; private set; }

    public void Init()
    {
        Instance = this;

        // Requires UIRoot to be initialised first.
        m_MissionPanel = UIRoot.Instance.m_MissionPanel;
        m_PopPanel = UIRoot.Instance.m_PopPanel;

        //预加载关卡预制体
        LoadFinishCallBack callback = (Object asset) =>
        {
            lock (m_MissionPrefabDic)
            {
                // StartMission can add a prefab synchronously before its async load returns, so
                // this check avoids a duplicate-key exception.
                if (m_MissionPrefabDic.ContainsKey(asset.name))
                {
                    return;
                }

                // Keyed by asset.name, which must equal the MissionName string for StartMission to
                // find it.
                m_MissionPrefabDic.Add(asset.name, asset as GameObject);
            }
        };

        string[] names = System.Enum.GetNames(typeof(MissionName));
        for (int i = 0; i < names.Length; i++)
        {
            StartCoroutine(AssetBundleManager.Instance.LoadAssetAsync<GameObject>(AssetBundleNames.prefabs, names[i], callback));
        }
    }

    /// <summary>
    /// 结算
    /// </summary>
    public void Clear()
    {
        //回收弹窗
        foreach (var item in m_BagPopDic)
        {
            GameObject.Destroy(item.Value.gameObject);
        }
        foreach (var item in m_MissionDic)
        {
            GameObject.Destroy(item.Value.gameObject);
        }
        foreach (var item in m_PopDic)
        {
            GameObject.Destroy(item.Value.gameObject);
        }

        // The prefab cache is kept, so later missions are instantiated again without reloading.
        m_BagPopDic.Clear();
        m_MissionDic.Clear();
        m_PopDic.Clear();
    }

    public void OpenMission(MissionName Name, GameObject PreScene)
    {
        StartCoroutine(StartMission(Name, PreScene));
    }

    public void OpenBagPop(string Name)
    {
        BagPopBase pop;
        // The first open loads, instantiates, initialises and parents the popup; later opens reuse
        // the same instance.
        if (!m_BagPopDic.TryGetValue(Name, out pop))
        {
            var prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, Name);
            if (prefab == null)
            {
                Debug.LogError(AppConst.BagPopPath + "下不存在关卡预制体" + Name);
                return;
            }

            pop = GameObject.Instantiate(prefab).GetComponent<BagPopBase>();
            m_BagPopDic.Add(Name, pop);

            pop.Init(Name);
            //设置父物体
            pop.transform.SetParent(m_PopPanel, false);
        }

        UIRoot.Instance.OpenPop(pop);
        pop.Open();
    }

    public void OpenPop(PopBase Pop)
    {
        // A different object whose name is already registered is opened without being stored or
        // reparented.
        if (!m_PopDic.ContainsKey(Pop.name))
        {
            m_PopDic.Add(Pop.name, Pop);

            //设置父物体
            Pop.transform.SetParent(m_PopPanel, false);
        }

        UIRoot.Instance.OpenPop(Pop);
        Pop.Open();
    }

    /// <summary>
    /// 销毁弹窗prefab
    /// </summary>
    /// <param name="Name"></param>
    public void DestroyBagPop(string Name)
    {
        // Unknown names are ignored.
        if (m_BagPopDic.ContainsKey(Name))
        {
            GameObject.Destroy(m_BagPopDic[Name].gameObject);
            m_BagPopDic.Remove(Name);
        }
    }

    /// <summary>
    /// 结束关卡（不会销毁一般关卡）
    /// </summary>
    public void CloseMissionNow()
    {
        m_MissionNow.Close();
        // Missions with m_CloseDestroy are dropped from the cache, so the next open builds a new
        // instance.
        if (m_MissionNow.m_CloseDestroy)
        {
            m_MissionDic.Remove(m_MissionNow.m_MissionName);
            GameObject.Destroy(m_MissionNow.gameObject);
        }
        m_MissionNow = null;
    }

    /// <summary>
    /// 封装转场流程
    /// </summary>
    /// <param name="Name"></param>
    /// <param name="PreScene"></param>
    /// <returns></returns>
    IEnumerator StartMission(MissionName Name, GameObject PreScene)
    {
        // With a previous scene a transition plays, input is blocked and one frame passes before
        // that scene is hidden.
        if (PreScene != null)
        {
            TransitionManager.Instance.Transation();
            UIRoot.Instance.m_LoadImage.raycastTarget = true;
            yield return 0;
            PreScene.SetActive(false);
            UIRoot.Instance.ShowBlackLoading();
            if (m_MissionNow != null)
            {
                CloseMissionNow();
            }
        }
        else
        {
            UIRoot.Instance.ShowBlackLoading();
            if (m_MissionNow != null)
            {
                CloseMissionNow();
            }
        }

        MissionBase mission;

        // Each mission name is instantiated once and reused afterwards.
        if (!m_MissionDic.TryGetValue(Name, out mission))
        {
            GameObject prefab;

            lock (m_MissionPrefabDic)
            {
                // Falls back to a synchronous load when the preload for this mission has not
                // completed yet.
                if (!m_MissionPrefabDic.TryGetValue(Name.ToString(), out prefab))
                {
                    prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, Name.ToString());
                    if (prefab == null)
                    {
                        Debug.LogError(AppConst.MissionPath + "下不存在关卡预制体" + Name);
                        // Ends without opening anything, while the earlier mission is already
                        // closed and the loading screen is still shown.
                        yield break;
                    }

                    m_MissionPrefabDic.Add(Name.ToString(), prefab);
                }
            }

            mission = GameObject.Instantiate(prefab).GetComponent<MissionBase>();

            //设置父物体
            mission.transform.SetParent(m_MissionPanel, false);

            // Init runs before the mission is cached and before Open.
            mission.Init(this, Name);
            m_MissionDic.Add(Name, mission);
        }

        // m_MissionNow is set before Open so that code run by Open sees the new mission.
        m_MissionNow = mission;
        mission.Open();

        if (PreScene != null)
        {
            UIRoot.Instance.CloseLoading(false);
            UIRoot.Instance.m_LoadImage.raycastTarget = true;
            // Signals TransitionManager that the next scene is ready to finish the transition.
            TransitionManager.Instance.m_NextSceneReady = true;
            SoundManager.Instance.PlayEffect(SoundName.effect_change);
        }
        else
        {
            UIRoot.Instance.CloseLoading(true);
        }

        yield return null;
    }
}
