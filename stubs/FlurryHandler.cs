// Stand-in for the analytics service: writes each event to the log.
using UnityEngine;

public static class FlurryHandler
{
	public static void LogEvent (string _event)
	{
		Debug.Log("Analytics: " + _event);
	}

	public static void LogEvent (string _event, string _parameter, string _value)
	{
		Debug.Log("Analytics: " + _event + " (" + _parameter + " = " + _value + ")");
	}
}
