/*
 * Keeps a debug console of every Unity log message and draws it with immediate-mode GUI in a
 * window over the top quarter of the screen. Awake registers HandleLog, which stores each message
 * and reopens a closed window for errors and exceptions. OnGUI enlarges the skin for touch, then
 * draws the message list above a Clear, Close and Collapse toolbar.
 */
using System.Collections.Generic;
using UnityEngine;

public class LogToScreen : MonoBehaviour
{
    /// <summary>
    /// Covers all five LogType values, since DrawLogsList indexes it without checking.
    /// </summary>
    Dictionary<LogType, Color> logTypeColors = new Dictionary<LogType, Color> { { LogType.Assert, Color.white }, { LogType.Error, Color.red }, { LogType.Exception, Color.red }, { LogType.Log, Color.white }, { LogType.Warning, Color.yellow } };
    // Visual elements:
    static Rect windowRect = new Rect(0, 0, Screen.width, Screen.height / 4);
    static readonly GUIContent
        clearLabel = new GUIContent("Clear", "Clear the contents of the console."),
        collapseLabel = new GUIContent("Collapse", "Hide repeated messages."),
        closeLabel = new GUIContent("Close", "Hide Consolo.");

    struct Log
    {
        public string message;
        public string stackTrace;
        public LogType type;
    }

    // Messages
    List<Log> logs = new List<Log>();
    Vector2 scrollPosition;
    bool collapse;
	public bool m_DrawWindow = true;

    void Awake()
    {
        Application.RegisterLogCallback(HandleLog);
        // Full width and a quarter of the height: a 1080 by 1920 screen gives a 1080 by 480
        // window.
        windowRect = new Rect(0, 0, Screen.width, Screen.height / 4);
    }

    void OnGUI()
    {
        GUI.skin.label.fontSize = 30;
        GUI.skin.toggle.fontSize = GUI.skin.button.fontSize = 40;

        GUI.skin.verticalScrollbar.fixedWidth = GUI.skin.verticalScrollbarThumb.fixedWidth = 50;
        GUI.skin.horizontalScrollbar.fixedHeight = GUI.skin.horizontalScrollbarThumb.fixedHeight = 50;

        GUI.skin.toggle.fixedWidth = 200;

	    if (m_DrawWindow)
	    {
	        // Storing the returned rect keeps the size that the layout settled on.
	        windowRect = GUILayout.Window(1, windowRect, DrawConsoleWindow, "Console");
        }
    }


	void DrawConsoleWindow(int windowID){
		DrawLogsList ();
		DrawToolbar ();
	}

    void DrawLogsList()
    {
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
        for (int i = 0; i < logs.Count; i++)
        {
            var log = logs[i];

            // Combine identical messages if collapse option is chosen.
            if (collapse && i > 0)
            {
                var previousMessage = logs[i - 1].message;

                // Only adjacent repeats are hidden: A, B, A shows all three, while A, A, B shows A
                // and B.
                if (log.message == previousMessage)
                {
                    continue;
                }
            }

            GUI.skin.label.normal.textColor = logTypeColors[log.type];
            if (log.type == LogType.Exception)
            {
                // Only exceptions show their stack trace.
                GUILayout.Label(log.message + "\n" + log.stackTrace);
            }
            else
            {
                GUILayout.Label(log.message);
            }
        }
        GUILayout.EndScrollView();
    }

    void DrawToolbar()
    {
        GUILayout.BeginHorizontal();

        if (GUILayout.Button(clearLabel))
        {
            logs.Clear();
        }

	    if (GUILayout.Button(closeLabel))
	    {
		    m_DrawWindow = false;
	    }

        // The list was already drawn in this pass, so a changed collapse setting shows on the next
        // draw.
        collapse = GUILayout.Toggle(collapse, collapseLabel);

        GUILayout.EndHorizontal();
    }

	void HandleLog(string message, string stackTrace, LogType type)
	{
		// A closed console reopens only for errors and exceptions; every other message is still
		// stored.
		if (!m_DrawWindow) {
			m_DrawWindow = type == LogType.Exception || type == LogType.Error;
		}

		logs.Add(new Log { message = message, stackTrace = stackTrace, type = type });
	}
}
