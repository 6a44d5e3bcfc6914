/*
 * Runs Unity coroutines on this one MonoBehaviour, either under a name so a later call can stop or
 * replace them, or as one-off delays counted in frames or seconds. Init sets Instance, so it must
 * run before any use through Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineManager : MonoBehaviour
{
    public static CoroutineManager Instance
    {
        get;
        private set;
    }
    private Dictionary<string, Coroutine> m_Coroutines = new Dictionary<string, Coroutine>();
    public void Init()
    {
        Instance = this;
    }
    //添加一个命名协程
    public void AddCoroutine(string name, IEnumerator action)
    {
        // Stopping any earlier coroutine with this name first keeps names unique, so the Add below
        // never hits a duplicate key.
        RemoveCoroutine(name);
        Coroutine coroutine = StartCoroutine(action);
        m_Coroutines.Add(name, coroutine);
    }

    //移除命名协程
    public void RemoveCoroutine(string name)
    {
        Coroutine coroutine;
        if(m_Coroutines.TryGetValue(name,out coroutine))
        {
            StopCoroutine(coroutine);
            m_Coroutines.Remove(name);
        }
    }

    //帧数延迟
    public void DelayStart(int Frame, System.Action Action)
    {
        // An int argument picks this overload: DelayStart(2, f) waits two frames, while
        // DelayStart(2f, f) waits two seconds.
        StartCoroutine(Delay(Frame, Action));
    }

    //时间延迟
    public void DelayStart(float Time, System.Action Action)
    {
        StartCoroutine(Delay(Time, Action));
    }

    IEnumerator Delay(int Frame, System.Action Action)
    {
        for (int i = 0; i < Frame; i++)
        {
            yield return null;
        }
        Action();
    }

    IEnumerator Delay(float Time, System.Action Action)
    {
        yield return new WaitForSeconds(Time);
        Action();
    }
}
