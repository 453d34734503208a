/*
 * Keeps a process-wide, in-memory list of timestamped action records. Log appends a record and, on
 * request, hands it to SendToServer, and GetLogsCount counts all records or those of one action.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MELogs
{
	[Serializable]
	protected class MELog
	{
		public DateTime date;

		public string action = string.Empty;
		public string value = string.Empty;

		public MELog(string a_action, string a_value = "")
		{
			action = a_action;
			value = a_value;
			// The time is local clock time taken when the record is built.
			date = DateTime.Now;
		}
	}
	/// <summary>
	/// The list is static, so every MELogs instance reads the same records.
	/// </summary>
	protected static List<MELogs.MELog> m_logs = new List<MELog>();

	protected static DateTime m_lastServerSync = DateTime.MinValue;
	

	public static void Log(string a_action, string a_value = "", bool a_logToServer = false)
	{
		MELog newLog = new MELog(a_action, a_value);
		m_logs.Add(newLog);

		if (a_logToServer)
			SendToServer(newLog);
	}
	/// <summary>
	/// Integer values are stored as their string form, so counting by action ignores them.
	/// </summary>
	public static void Log(string a_action, int a_value, bool a_logToServer = false)
	{
		Log(a_action, a_value.ToString(), a_logToServer);
	}
	private static void SendToServer(MELog a_log)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("id", MEProfile.id);
		// The short date format drops the time of day and follows the current culture.
		dic.Add("date", a_log.date.ToShortDateString());
		dic.Add("action", a_log.action);
		dic.Add("value", a_log.value);

		Debug.Log("SendToServer");
	}
	void GetFromServer()
	{
		Debug.Log("GetFromServer");
		m_lastServerSync = DateTime.Now;
	}

	/// <summary>
	/// A null action counts every record; otherwise matching is exact and case-sensitive.
	/// </summary>
	public int GetLogsCount(string a_action = null)
	{
		int amount = 0;

		if (a_action == null)
			amount = m_logs.Count;
		else
			amount = m_logs.FindAll(delegate(MELog log) { return log.action == a_action; }).Count;

		return amount;
	}
}
