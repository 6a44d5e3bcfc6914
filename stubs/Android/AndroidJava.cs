/*
 * Stand-in for the Android device under Unity's AndroidJavaClass, written for this project; not
 * Unity's code. The only Java class on this device is the local notification plug-in
 * "com.my.notification.UnityNotificationManager"; its static methods keep the reminders in
 * AndroidNotifications.Scheduled (a host may read it) and log them:
 *   SetNotification(int id, long delayMs, string title, string message)
 *   SetRepeatingNotification(int id, long delayMs, string title, string message, long repeatMs)
 *   CancelPendingNotification(int id)       drops the reminder of that id
 *   ClearShowingNotifications()             drops the one-off reminders already shown (due)
 * Any other class or method throws AndroidJavaException, as the device does.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidNotification
    {
        public int Id;
        public string Title;
        public string Message;
        public long DelayMs;
        public long RepeatMs;
        public DateTime Due;
    }

    public static class AndroidNotifications
    {
        public const string ClassName = "com.my.notification.UnityNotificationManager";

        /// <summary>The reminders the device holds, in the order they were set.</summary>
        public static readonly List<AndroidNotification> Scheduled = new List<AndroidNotification>();

        internal static void Call(string method, object[] args)
        {
            switch (method)
            {
                case "SetNotification":
                case "SetRepeatingNotification":
                    var n = new AndroidNotification
                    {
                        Id = Convert.ToInt32(args[0]),
                        DelayMs = Convert.ToInt64(args[1]),
                        Title = Convert.ToString(args[2]),
                        Message = Convert.ToString(args[3]),
                        RepeatMs = method == "SetNotification" ? 0 : Convert.ToInt64(args[4]),
                    };
                    n.Due = DateTime.Now.AddMilliseconds(n.DelayMs);
                    Scheduled.RemoveAll(s => s.Id == n.Id);
                    Scheduled.Add(n);
                    Debug.Log("Notification " + n.Id + " \"" + n.Title + "\": \"" + n.Message + "\" at " + n.Due.ToString("yyyy-MM-dd HH:mm:ss")
                        + (n.RepeatMs > 0 ? ", every " + n.RepeatMs + " ms" : ""));
                    break;
                case "CancelPendingNotification":
                    Scheduled.RemoveAll(s => s.Id == Convert.ToInt32(args[0]));
                    break;
                case "ClearShowingNotifications":
                    Scheduled.RemoveAll(s => s.RepeatMs == 0 && s.Due <= DateTime.Now);
                    break;
                default:
                    throw new AndroidJavaException("java.lang.NoSuchMethodError: no static method " + method + " in class " + ClassName);
            }
        }
    }

    public class AndroidJavaClass
    {
        public AndroidJavaClass(string className)
        {
            if (className != AndroidNotifications.ClassName)
            {
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            }
        }

        public void CallStatic(string methodName, params object[] args) { AndroidNotifications.Call(methodName, args); }
    }
}
