using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The developer console on the Core object. It keeps the latest log lines and draws them with
/// the frame rate, the ping and the world point under the mouse. A typed line (InputCommand) is
/// split into a command word and its parameters and offered to the subscribed processors in
/// turn until one of them takes it.
/// </summary>
public class DebugUI : MonoBehaviour
{
    public class Command
    {
        public string main = "";
        public List<string> paramArray = new List<string>();
    }

    public delegate bool ProcessCmd(Command cmd);

    private const int MaxLogCount = 64;

    public bool DrawFPS = false;
    public bool DrawPing = false;
    public bool DrawMousePosInWorld = false;
    public string NotifyMsg = "";

    private List<string> mLogs = new List<string>();
    private List<ProcessCmd> mProcessors = new List<ProcessCmd>();
    private float mfFPS = 0f;
    private float mfFPSTime = 0f;
    private int miFPSFrames = 0;

    public void SubscribeProcessCmd(ProcessCmd kFunc)
    {
        mProcessors.Add(kFunc);
    }

    public void UnsubscribeAllProcessCmd()
    {
        mProcessors.Clear();
    }

    /// <summary>Adds a line to the console (and to standard output).</summary>
    public void PushLog(string strLog)
    {
        AddLine(strLog);
        Console.WriteLine("[console] " + strLog);
    }

    /// <summary>Keeps a line that the engine logged.</summary>
    public void OnLog(string log, string stackTrace, LogType type)
    {
        AddLine(type == LogType.Log ? log : type + ": " + log);
    }

    public void Clear()
    {
        mLogs.Clear();
    }

    /// <summary>
    /// Runs a typed console line, as the console's input field does on Enter. Returns true when
    /// a processor took the command.
    /// </summary>
    public bool InputCommand(string strLine)
    {
        string[] kWords = (strLine ?? "").Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (kWords.Length == 0)
        {
            return false;
        }
        Command cmd = new Command();
        cmd.main = kWords[0];
        for (int i = 1; i < kWords.Length; ++i)
        {
            cmd.paramArray.Add(kWords[i]);
        }
        AddLine("> " + strLine);
        foreach (ProcessCmd kFunc in mProcessors.ToArray())
        {
            if (kFunc(cmd))
            {
                return true;
            }
        }
        return false;
    }

    private void AddLine(string strLine)
    {
        mLogs.Add(strLine);
        if (mLogs.Count > MaxLogCount)
        {
            mLogs.RemoveAt(0);
        }
    }

    void Update()
    {
        ++miFPSFrames;
        mfFPSTime += Time.unscaledDeltaTime;
        if (mfFPSTime >= 1f)
        {
            mfFPS = miFPSFrames / mfFPSTime;
            miFPSFrames = 0;
            mfFPSTime = 0f;
        }
    }

    void OnGUI()
    {
        float y = 0f;
        if (DrawFPS)
        {
            GUI.Label(new Rect(0f, y, 200f, 20f), string.Format("FPS: {0:F1}", mfFPS));
            y += 20f;
        }
        if (DrawPing)
        {
            GUI.Label(new Rect(0f, y, 200f, 20f), string.Format("Ping: {0:F0}ms", ly.PingTime.GetInstance().DelayTime * 1000f));
            y += 20f;
        }
        if (DrawMousePosInWorld && Camera.main != null)
        {
            GUI.Label(new Rect(0f, y, 300f, 20f), "Mouse: " + Camera.main.ScreenToWorldPoint(Input.mousePosition));
            y += 20f;
        }
        if (!string.IsNullOrEmpty(NotifyMsg))
        {
            GUI.Label(new Rect(0f, y, 400f, 20f), NotifyMsg);
            y += 20f;
        }
        foreach (string strLine in mLogs)
        {
            GUI.Label(new Rect(0f, y, 800f, 20f), strLine);
            y += 20f;
        }
    }
}
