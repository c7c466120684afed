// Stand-in for the analytics plug-in: an analytics service, not rebuilt; each call logs one line.
using UnityEngine;

public class GoogleAnalyticsV4
{
	public static readonly GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();

	public void LogScreen(string title) => Debug.Log("Analytics: screen " + title);

	// Called with two, three and four arguments.
	public void LogEvent(string category, string action, string label = null, long value = 0) =>
		Debug.Log("Analytics: event " + category + "/" + action + (label == null ? "" : "/" + label + "/" + value));

	public void LogException(string description, bool isFatal) => Debug.Log("Analytics: exception " + description + (isFatal ? " (fatal)" : ""));
}
