using System.Collections.Generic;

/// <summary>
/// The game's texts by key, filled by Localizing.Init.
/// </summary>
public static class Strings {

	public static Dictionary<string, LocalizedString> values = new Dictionary<string, LocalizedString>();

	/// <summary>
	/// An unknown key gives the key itself, so a missing text shows on screen.
	/// </summary>
	public static LocalizedString Get(string key) {
		LocalizedString value;
		if (values.TryGetValue(key, out value)) return value;
		return new LocalizedString(key);
	}
}
