/*
 * The loaded asset of a bundle asset request, once the request is done.
 */
using UnityEngine;

public partial class LoadAssetOperation
{
    public override T GetAsset<T>()
    {
        return m_Request.asset as T;
    }
}
