using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// One text in every language, keyed by language code. It reads as the text of the current
/// language, else as its first text.
/// </summary>
public class LocalizedString {

	public Dictionary<string, string> values = new Dictionary<string, string>();

	public LocalizedString() {
	}

	/// <summary>
	/// A JSON object gives language to text; a plain string serves every language; null gives an
	/// empty string.
	/// </summary>
	public LocalizedString(JSONNode node) {
		if (node == null) return;
		foreach (string language in node.Keys) {
			values[language] = node[language];
		}
		// Keys is empty for anything but an object: a plain string.
		if (values.Count == 0) SetForAll(node);
	}

	public LocalizedString(string text) {
		SetForAll(text);
	}

	void SetForAll(string text) {
		if (Localizing.availableLanguages == null || Localizing.availableLanguages.Count == 0) {
			values[string.Empty] = text;
			return;
		}
		for (int i = 0; i < Localizing.availableLanguages.Count; i++) {
			values[Localizing.availableLanguages[i]] = text;
		}
	}

	public static implicit operator string(LocalizedString localizedString) {
		if (localizedString == null) return null;
		return localizedString.ToString();
	}

	public override string ToString() {
		string language = Localizing.currentLanguage;
		if (language != null && values.ContainsKey(language)) return values[language];
		foreach (string text in values.Values) return text;
		return string.Empty;
	}

	public string ToUpper() {
		return ToString().ToUpper();
	}

	public string GetJSON() {
		string json = "{";
		bool first = true;
		foreach (KeyValuePair<string, string> pair in values) {
			if (!first) json += ",";
			first = false;
			json += Quote(pair.Key) + ":" + Quote(pair.Value);
		}
		json += "}";
		return json;
	}

	static string Quote(string text) {
		if (text == null) text = string.Empty;
		text = text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
		return "\"" + text + "\"";
	}
}
