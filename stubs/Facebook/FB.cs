// Stand-in for the Facebook SDK's app events (Facebook.Unity): keeps each logged event in a list.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		/// <summary>One entry a call: the event name, then " {key=value, ...}" when it has values.</summary>
		public static List<string> loggedEvents = new List<string>();

		public static bool IsInitialized { get; private set; }

		/// <summary>Initialises on a later frame, then calls onInitComplete.</summary>
		public static void Init(Action onInitComplete = null)
		{
			Engine.Later(() =>
			{
				IsInitialized = true;
				if (onInitComplete != null) onInitComplete();
			});
		}

		public static void ActivateApp() { loggedEvents.Add("fb_mobile_activate_app"); }

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			List<string> parts = new List<string>();
			if (valueToSum != null) parts.Add("valueToSum=" + valueToSum.Value.ToString(CultureInfo.InvariantCulture));
			if (parameters != null) foreach (KeyValuePair<string, object> p in parameters) parts.Add(p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture));
			loggedEvents.Add(parts.Count == 0 ? logEvent : logEvent + " {" + string.Join(", ", parts) + "}");
		}
	}
}
