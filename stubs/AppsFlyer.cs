// Stand-in for the AppsFlyer attribution SDK: keeps each call in a list.
using System.Collections.Generic;

public static class AppsFlyer
{
	/// <summary>One entry a call: the method name, then " {argument=value, ...}".</summary>
	public static List<string> loggedEvents = new List<string>();

	public static void setAppsFlyerKey(string key) { loggedEvents.Add("setAppsFlyerKey {key=" + key + "}"); }

	public static void setAppID(string appID) { loggedEvents.Add("setAppID {appID=" + appID + "}"); }

	public static void init(string devKey, string callbackObject = null)
	{
		loggedEvents.Add("init {devKey=" + devKey + (callbackObject != null ? ", callbackObject=" + callbackObject : "") + "}");
	}
}
