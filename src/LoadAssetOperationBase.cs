/*
 * Wraps a pending bundle asset request as a yieldable operation that reports the request's
 * progress and passes the loaded asset to an optional callback.
 */
using UnityEngine;

public abstract class LoadAssetOperationBase : LoadOperationBase
{
    public abstract T GetAsset<T>() where T : UnityEngine.Object;
}

public partial class LoadAssetOperation : LoadAssetOperationBase
{
    protected AssetBundleRequest m_Request;
    protected LoadFinishCallBack m_CallBack;

    public LoadAssetOperation(AssetBundleRequest Request) {
        this.m_Request = Request;
    }

    public LoadAssetOperation(AssetBundleRequest Request, LoadFinishCallBack CallBack) {
        this.m_Request = Request;
        this.m_CallBack = CallBack;
    }

    public override float GetPrograss() {
        return this.m_Request.progress;
    }

    /// <summary>
    /// When a coroutine yields this operation, MoveNext calls this check, so the callback runs in
    /// the frame the engine first sees the request finished.
    /// </summary>
    public override bool IsDown() {
        if (m_Request.isDone) {
            if (m_CallBack != null) {
                m_CallBack(m_Request.asset);
            }
            return true;
        }
        return false;
    }
}
