/*
 * Starts an asynchronous scene load when it is constructed and exposes it as a yieldable operation
 * that reports progress and runs an optional completion action.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
public class LoadLevelOperation : LoadOperationBase
{
    protected AsyncOperation m_Request;

    protected Action m_CallBack;

    public LoadLevelOperation(string LevelName, LoadSceneMode LoadMode, Action CallBack) {
        // The load begins here, so creating the object starts it even if nobody yields it.
        this.m_Request = SceneManager.LoadSceneAsync(LevelName, LoadMode);
        this.m_CallBack = CallBack;
    }

    public override float GetPrograss() {
        return m_Request.progress;
    }

    public override bool IsDown() {
        if (m_Request.isDone) {
            if (this.m_CallBack != null) {
                this.m_CallBack();
            }
            return true;
        }
        return false;
    }
}
