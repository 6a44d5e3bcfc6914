/*
 * Loads content bundles from the streaming assets folder, under a per-platform subfolder, either
 * synchronously or asynchronously, and serves assets and scenes from bundles already loaded.
 * Pending async requests wait in one dictionary keyed by bundle name, and Update moves each
 * finished one into the loaded dictionary, which every asset and scene method checks first. Init
 * must run before any load, because it sets the singleton, builds the base path and reads the
 * manifest bundle named after the platform. Asset and scene calls made before their bundle is
 * registered either log an error or return null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds one loaded bundle; this is the value stored per bundle name.
/// </summary>
public class LoadedAssetBundle
{
    public LoadedAssetBundle(AssetBundle AssetBundle) {
        this.m_AssetBundle = AssetBundle;
    }
    public AssetBundle m_AssetBundle { get; private set; }
}

public class AssetBundleManager : MonoBehaviour
{
    public const string AssetBundlesFodlerName = "AssetBundles";

    public static AssetBundleManager Instance { get; private set; }

    /// <summary>
    /// True while at least one asynchronous bundle request has not yet been moved into the loaded
    /// set by Update.
    /// </summary>
    public bool IsLoadAseetBundle => m_AssetBundleRequests.Count > 0; //是否正在使用调度

    private string m_LoadingAssetPath;

    /// <summary>
    /// Bundles ready for asset and scene loads; each name is added once, either by LoadAssetBundle
    /// or by Update.
    /// </summary>
    private Dictionary<AssetBundleNames, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<AssetBundleNames, LoadedAssetBundle>();

    private Dictionary<AssetBundleNames, AssetBundleCreateRequest> m_AssetBundleRequests = new Dictionary<AssetBundleNames, AssetBundleCreateRequest>();

    private AssetBundleManifest m_AssetBundleManifest;

    /// <summary>
    /// Maps the running platform to the subfolder and manifest name used in Init; any other
    /// platform, including the editor, reads the Android bundles, the ones the game ships.
    /// </summary>
    public static string GetPlatformName() {
        switch (Application.platform) {
            case RuntimePlatform.Android:
                return "Android";
            case RuntimePlatform.IPhonePlayer:
                return "iOS";
            case RuntimePlatform.WebGLPlayer:
                return "WebGL";
            case RuntimePlatform.WindowsPlayer:
                return "Windows";
            case RuntimePlatform.OSXPlayer:
                return "OSX";
        }
        return "Android";
    }

    public bool GetLoadedAssetBundle(AssetBundleNames AssetBundleName, out LoadedAssetBundle LoadedAssetBundle) {
        LoadedAssetBundle = null;
        if (!m_LoadedAssetBundles.TryGetValue(AssetBundleName, out LoadedAssetBundle)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// On Android the base path becomes streamingAssetsPath/AssetBundles/Android/, and the manifest
    /// is read synchronously from streamingAssetsPath/AssetBundles/Android/Android.
    /// </summary>
    public void Init() {
        Instance = this;
        m_LoadingAssetPath = Path.Combine(Application.streamingAssetsPath, AssetBundlesFodlerName);
        m_LoadingAssetPath = Path.Combine(m_LoadingAssetPath, GetPlatformName()) + "/";
        this.m_AssetBundleManifest = AssetBundle.LoadFromFile(m_LoadingAssetPath + GetPlatformName()).LoadAsset<AssetBundleManifest>("AssetBundleManifest");
    }

    /// <summary>
    /// ab包异步加载
    /// </summary>
    public AssetBundleCreateRequest LoadAssetBundleAsync(AssetBundleNames assetBundleName) {
        // Returns null when the bundle is already loaded, so callers must read null as "already
        // available" rather than as failure; a repeat call while loading returns the same pending
        // request.
        if (m_LoadedAssetBundles.ContainsKey(assetBundleName)) {
            return null;
        }
        AssetBundleCreateRequest request;
        if (m_AssetBundleRequests.TryGetValue(assetBundleName, out request)) {
            return request;
        }
        // The request is only recorded here; Update moves it to the loaded set once it finishes.
        request = AssetBundle.LoadFromFileAsync(m_LoadingAssetPath + assetBundleName);
        m_AssetBundleRequests.Add(assetBundleName, request);
        return request;
    }

    /// <summary>
    /// 同步加载资源包
    /// </summary>
    public void LoadAssetBundle(AssetBundleNames assetBundleName) {
        if (m_LoadedAssetBundles.ContainsKey(assetBundleName)) {
            return;
        }
        AssetBundleCreateRequest request;
        // If an async load of the same bundle is pending, this returns without loading, and the
        // bundle is not usable until Update registers it.
        if (m_AssetBundleRequests.TryGetValue(assetBundleName, out request)) {
            return;
        }
        var AB = AssetBundle.LoadFromFile(m_LoadingAssetPath + assetBundleName);
        m_LoadedAssetBundles.Add(assetBundleName, new LoadedAssetBundle(AB));
    }

    /// <summary>
    /// Collects finished requests first and removes them after the loop, because removing entries
    /// from a dictionary while enumerating it throws.
    /// </summary>
    private void Update() {

        var RemovedKeyList = new List<AssetBundleNames>();
        foreach (var req in this.m_AssetBundleRequests) {
            if (req.Value.isDone) {
                this.m_LoadedAssetBundles.Add(req.Key, new LoadedAssetBundle(req.Value.assetBundle));
                RemovedKeyList.Add(req.Key);
            }
        }
        for (int i = 0; i < RemovedKeyList.Count; i++) {
            this.m_AssetBundleRequests.Remove(RemovedKeyList[i]);
        }
    }

    public T LoadAsset<T>(AssetBundleNames AssetBundleName, string AssetName) where T : UnityEngine.Object {
        LoadedAssetBundle LoadedAssetBundle;
        if (GetLoadedAssetBundle(AssetBundleName, out LoadedAssetBundle)) {
            var Asset = LoadedAssetBundle.m_AssetBundle.LoadAsset<T>(AssetName);
            return Asset;
        }
        else {
            Debug.LogError("There is no asset with name \"" + AssetName + "\" in loadedAssetBundle " + AssetBundleName.ToString());
            return default;
        }
    }

    /// <summary>
    /// Returns null, without logging, when the bundle is not loaded yet, so callers must check the
    /// result before yielding it or reading an asset.
    /// </summary>
    public LoadAssetOperationBase LoadAssetAsync<T>(AssetBundleNames AssetBundleName, string AssetName, LoadFinishCallBack CallBack = null) where T : UnityEngine.Object {
        LoadAssetOperationBase Operation = null;
        LoadedAssetBundle LoadedAssetBundle;
        if (GetLoadedAssetBundle(AssetBundleName, out LoadedAssetBundle)) {
            Operation =
                new LoadAssetOperation(LoadedAssetBundle.m_AssetBundle.LoadAssetAsync<T>(AssetName), CallBack);
        }
        return Operation;
    }

    /// <summary>
    /// Only checks that the bundle is registered; the scene itself is loaded by name through
    /// SceneManager.
    /// </summary>
    public void LoadLevel(AssetBundleNames AssetBundleName, string LevelName, LoadSceneMode LoadMode = LoadSceneMode.Single) {
        if (m_LoadedAssetBundles.ContainsKey(AssetBundleName))
            SceneManager.LoadScene(LevelName, LoadMode);
        else
            Debug.LogError("There is no AssetBundle with name \"" + AssetBundleName);
    }

    /// <summary>
    /// Returns null and logs when the bundle is missing; otherwise the scene load starts at once
    /// inside the LoadLevelOperation constructor.
    /// </summary>
    public LoadOperationBase LoadLevelAsync(AssetBundleNames AssetBundleName, string LevelName, LoadSceneMode LoadMode = LoadSceneMode.Single, System.Action CallBack = null) {
        LoadOperationBase Operation = null;
        if (m_LoadedAssetBundles.ContainsKey(AssetBundleName))
            Operation = new LoadLevelOperation(LevelName, LoadMode, CallBack);
        else
            Debug.LogError("There is no AssetBundle with name \"" + AssetBundleName.ToString());
        return Operation;
    }
}
