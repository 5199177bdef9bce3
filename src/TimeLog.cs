using System;
using UnityEngine;

// Logs a line when a task starts and, on Close, the same line with the time it took.
public class TimeLog
{
    string m_sMessage;
    DateTime m_start;

    public TimeLog(string sFormat, params object[] args)
    {
        m_sMessage = args.Length > 0 ? string.Format(sFormat, args) : sFormat;
        m_start = DateTime.Now;
        Debug.Log(m_sMessage);
    }

    public void Close()
    {
        Debug.Log(string.Format("{0} done in {1:0.000}s", m_sMessage, (DateTime.Now - m_start).TotalSeconds));
    }
}
