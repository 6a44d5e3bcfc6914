/*
 * Fetches a URL with WWW inside a coroutine, decodes the body as Base64 of UTF-8 JSON, parses it
 * into T with JsonUtility and passes it to the callback. A request that errors or runs past 10
 * seconds can instead deliver a default-constructed T and, with the default flags, starts itself
 * again after a 10-second wait, with no limit on attempts.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;
using UnityEngine;

public class HttpRequestManager : MonoBehaviour
{

    public static HttpRequestManager Instance { get; private set; }

    public void Init()
    {
        // Instance stays null until Init runs.
        Instance = this;
    }

    public void Request<T>(string URL, Action<T> FinishCallBack = null, bool FailedDefaultInit = true, bool FailedRequest = true)
    {
        StartCoroutine(RequestCoroutine(URL, FinishCallBack, FailedDefaultInit, FailedRequest));
    }

    IEnumerator RequestCoroutine<T>(string url, Action<T> finishCallBack, bool FailedDefaultInit, bool FailedRequest)
    {
        //等待请求
        float timer = 0;
        string error = string.Empty;
        var request = new WWW(url);

        while (true)
        {
            error = request.error;
            timer += Time.deltaTime;
            if (request.isDone || !string.IsNullOrEmpty(error))
            {
                break;
            }
            else
            {
                // The timer sums Time.deltaTime, which follows Time.timeScale, so a scaled game
                // time stretches or stops the 10-second limit.
                if (timer > 10)
                {
                    error = "OverTime!";
                    break;
                }
                yield return 0;
            }
        }

        //处理返回结果
        if (request.isDone && string.IsNullOrEmpty(error))
        {
            // The body must be Base64 text; otherwise Convert throws FormatException, which ends
            // the coroutine without calling back.
            byte[] bytes = Convert.FromBase64String(request.text);
            request.Dispose();
            var receive = Encoding.UTF8.GetString(bytes);
            Debug.Log(string.Format("Receive:{0}", receive));

            var info = JsonUtility.FromJson<T>(receive);
            if (finishCallBack != null)
            {
                finishCallBack(info);
            }
        }
        else
        {
            Debug.LogError("Request Server Failled : " + error);
            // Ends a request that timed out, so it does not keep running.
            request.Dispose();

            if (FailedDefaultInit)
            {
                var type = typeof(T);
                // Needs a public parameterless constructor on T; the result carries only field
                // defaults.
                var info = (T)type.Assembly.CreateInstance(type.FullName);
                if (finishCallBack != null)
                {
                    finishCallBack(info);
                }
            }

            if (FailedRequest)
            {
                // Waits as long as the time-out before asking again.
                yield return new WaitForSeconds(10);
                // Starts a fresh coroutine with the same arguments and lets this one end.
                Request(url, finishCallBack, FailedDefaultInit, FailedRequest);
            }
        }
    }
}
