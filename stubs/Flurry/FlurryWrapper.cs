// Stand-in for the Flurry analytics wrapper (FlurryWrapper): each call goes to Debug.Log instead of the network.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FlurryWrapper
{
	static void Log(string text) { Debug.Log("Flurry: " + text); }

	/// <summary>
	/// The API key is ignored and no session opens, whereas the Flurry SDK starts an analytics
	/// session for that key.
	/// </summary>
	public static void StartSession(string apiKey) { Log("start session"); }
	public static void EndSession() { Log("end session"); }
	public static void SetDebugLogEnabled(bool enabled) { Log("debug log " + (enabled ? "on" : "off")); }
	public static void LogEvent(string eventName) { Log(eventName); }
	public static void LogEvent(string eventName, bool timed) { Log(eventName + (timed ? " (timed)" : "")); }
	public static void EndTimedEvent(string eventName) { Log("end " + eventName); }

	public static void EndTimedEvent(string eventName, Dictionary<string, string> parameters)
	{
		Log("end " + eventName + (parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}"));
	}
}
