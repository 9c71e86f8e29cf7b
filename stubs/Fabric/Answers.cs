// Stand-in for the Fabric Answers analytics kit (Fabric.Answers): keeps each logged event in a list.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Fabric.Answers
{
	public static class Answers
	{
		/// <summary>One entry a call: the event name, then " {key=value, ...}" for its non-null values.</summary>
		public static List<string> loggedEvents = new List<string>();

		public static void LogLevelStart(string levelName, Dictionary<string, object> customAttributes = null)
		{
			Log("LevelStart", customAttributes, "levelName", levelName);
		}

		public static void LogLevelEnd(string levelName, double? score = null, bool? success = null, Dictionary<string, object> customAttributes = null)
		{
			Log("LevelEnd", customAttributes, "levelName", levelName, "score", score, "success", success);
		}

		public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
		{
			Log(eventName, customAttributes);
		}

		public static void LogPurchase(decimal? price = null, string currency = null, bool? success = null, string itemName = null, string itemType = null, string itemId = null, Dictionary<string, object> customAttributes = null)
		{
			Log("Purchase", customAttributes, "price", price, "currency", currency, "success", success, "itemName", itemName, "itemType", itemType, "itemId", itemId);
		}

		static void Log(string name, Dictionary<string, object> customAttributes, params object[] fields)
		{
			List<string> parts = new List<string>();
			for (int i = 0; i + 1 < fields.Length; i += 2)
			{
				if (fields[i + 1] != null) parts.Add(fields[i] + "=" + Convert.ToString(fields[i + 1], CultureInfo.InvariantCulture));
			}
			if (customAttributes != null)
			{
				foreach (KeyValuePair<string, object> a in customAttributes) parts.Add(a.Key + "=" + Convert.ToString(a.Value, CultureInfo.InvariantCulture));
			}
			// This stub only appends a line to loggedEvents. Answers itself sends each event to
			// the Fabric analytics service.
			loggedEvents.Add(parts.Count == 0 ? name : name + " {" + string.Join(", ", parts) + "}");
		}
	}
}
