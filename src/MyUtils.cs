using System.Globalization;
using UnityEngine;

public class MyUtils {

	/// <summary>
	/// "RRGGBB" or "RRGGBBAA", with or without a leading '#'; without alpha the colour is opaque.
	/// </summary>
	public static Color HexToColor(string hex) {
		hex = hex.TrimStart('#');
		float r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255f;
		float g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255f;
		float b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255f;
		float a = 1f;
		if (hex.Length >= 8) a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) / 255f;
		return new Color(r, g, b, a);
	}

	/// <summary>
	/// The Russian plural rule: 1, 21 take one; 2-4, 22-24 take two; 5-20, 25-30 and 0 take five.
	/// </summary>
	public static string GetNumericEnding(int n, string one, string two, string five) {
		if (n % 100 >= 11 && n % 100 <= 14) return five;
		if (n % 10 == 1) return one;
		if (n % 10 >= 2 && n % 10 <= 4) return two;
		return five;
	}
}
