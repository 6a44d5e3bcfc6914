using UnityEngine;

public class NotificationManager:MonoBehaviour
{
    #region Public Members
    public static NotificationManager Instance { get; private set; }

    public void Init()
    {
        Instance = this;
    }

    /// <summary>
    /// 提示信息
    /// </summary>
    /// <param name="message"></param>
    /// <param name="title"></param>
    /// <param name="delayS"></param>
    /// <param name="isRepeatDay"></param>
    public void NotificationMessage(string message, string title, int delayS, bool isRepeatDay = false)
    {
        AndroidJavaClass notification = new AndroidJavaClass(m_ClassName);
        if (isRepeatDay)
        {
            notification.CallStatic("SetRepeatingNotification", m_NotificationId, delayS * 1000L, title, message, 86400000L);
        }
        else
        {
            notification.CallStatic("SetNotification", m_NotificationId, delayS * 1000L, title, message);
        }
    }

    /// <summary>
    /// 应用程序切换回来时
    /// </summary>
    /// <param name="paused"></param>
    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            CleanNotification();
        }
    }
    #endregion

    #region Private Members
    static string m_ClassName = "com.my.notification.UnityNotificationManager";

    /// <summary>
    /// The one reminder the game keeps: a new one replaces it.
    /// </summary>
    const int m_NotificationId = 1;
    #endregion

    /// <summary>
    /// 清除提示
    /// </summary>
    private void CleanNotification()
    {
        new AndroidJavaClass(m_ClassName).CallStatic("ClearShowingNotifications");
    }

    /// <summary>
    /// 取消提示信息
    /// </summary>
    /// <param name="id"></param>
    public static void CancelNotification(long id)
    {
        new AndroidJavaClass(m_ClassName).CallStatic("CancelPendingNotification", (int)id);
    }

    /// <summary>
    /// 调试信息
    /// </summary>
    /// <param name="info"></param>
    public void AndroidDebug(string info)
    {
        Debug.Log(info);
    }
}
