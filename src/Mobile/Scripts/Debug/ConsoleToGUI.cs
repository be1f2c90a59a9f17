/*
 * Mirrors Unity log messages into an on-screen text area, newest first, while the component is
 * enabled.
 */
using UnityEngine;

namespace DebugStuff
{
public class ConsoleToGUI : MonoBehaviour
{
    static string myLog = string.Empty;
    private string output;
    void OnEnable()
    {
         Application.logMessageReceived += Log;
    }
    void OnDisable()
    {
        Application.logMessageReceived -= Log;
    }
    public void Log(string logString, string stackTrace, LogType type)
    {
        output = logString;
        myLog = output + "\n" + myLog;
        // Past 5000 characters only the first 4000, the newest messages, are kept.
        if (myLog.Length > 5000)
        {
            myLog = myLog.Substring(0, 4000);
        }
    }
    void OnGUI()
    {
        myLog = GUI.TextArea(new Rect(10, 10, Screen.width - 10, Screen.height / 4), myLog);
    }
}
}
