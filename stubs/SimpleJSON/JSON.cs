// Stand-in for the SimpleJSON library: its node API over System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		/// <summary>Blank text gives null; malformed text throws, as the library does.</summary>
		public static JSONNode Parse(string text)
		{
			if (string.IsNullOrWhiteSpace(text)) return null;
			JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			using (JsonDocument document = JsonDocument.Parse(text, options)) return new JSONNode(document.RootElement.Clone());
		}
	}

	/// <summary>
	/// One JSON value. A missing key or index reads as a plain null reference (no == overload), and
	/// a present value never converts to a null string.
	/// </summary>
	public class JSONNode
	{
		JsonElement element;

		internal JSONNode(JsonElement element) { this.element = element; }

		public JSONNode this[string key]
		{
			get
			{
				JsonElement child;
				if (key != null && element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out child)) return new JSONNode(child);
				return null;
			}
		}

		public JSONNode this[int index]
		{
			get
			{
				if (element.ValueKind != JsonValueKind.Array || index < 0 || index >= element.GetArrayLength()) return null;
				return new JSONNode(element[index]);
			}
		}

		/// <summary>Items of an array or members of an object; 0 for any other value.</summary>
		public int Count
		{
			get
			{
				if (element.ValueKind == JsonValueKind.Array) return element.GetArrayLength();
				int count = 0;
				if (element.ValueKind == JsonValueKind.Object) foreach (JsonProperty property in element.EnumerateObject()) count++;
				return count;
			}
		}

		/// <summary>An object's keys in file order; empty for any other value.</summary>
		public IEnumerable<string> Keys
		{
			get
			{
				if (element.ValueKind != JsonValueKind.Object) yield break;
				foreach (JsonProperty property in element.EnumerateObject()) yield return property.Name;
			}
		}

		/// <summary>A string's text, a number's or literal's text as written, "" for an object or array.</summary>
		public string Value
		{
			get
			{
				switch (element.ValueKind)
				{
					case JsonValueKind.String: return element.GetString();
					case JsonValueKind.Object:
					case JsonValueKind.Array: return string.Empty;
					default: return element.GetRawText();
				}
			}
		}

		double number
		{
			get
			{
				double value;
				if (element.ValueKind == JsonValueKind.Number) return element.GetDouble();
				if (element.ValueKind == JsonValueKind.True) return 1.0;
				if (element.ValueKind == JsonValueKind.String && double.TryParse(element.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return value;
				return 0.0;
			}
		}

		public int AsInt { get { return (int)number; } }

		public float AsFloat { get { return (float)number; } }

		public static implicit operator string(JSONNode node) { return (object)node == null ? null : node.Value; }

		/// <summary>The value as JSON text.</summary>
		public override string ToString() { return element.GetRawText(); }
	}
}
