/*
 * Makes a load yieldable from a coroutine: Unity calls MoveNext each frame until IsDown reports
 * completion, and Current exposes progress.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public abstract class LoadOperationBase : IEnumerator
{
    public object Current {
        get {
            return GetPrograss();
        }
    }

    public abstract bool IsDown();
    public abstract float GetPrograss();

    public virtual bool MoveNext() {
        return !IsDown();
    }

    public virtual void Reset() { }
}
