using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Loads the texts and keeps the current language. The languages are the keys of LanguageName
/// in Strings, in file order; the first one is the default.
/// </summary>
public static class Localizing {

	private const string LANGUAGE_KEY = "Language";

	public static System.Action OnLanguageChange;

	public static List<string> availableLanguages;

	private static string _currentLanguage;

	public static string currentLanguage {
		get {
			return _currentLanguage;
		}
		set {
			_currentLanguage = value;
			PlayerPrefs.SetString(LANGUAGE_KEY, value);
			if (OnLanguageChange != null) OnLanguageChange();
		}
	}

	public static void Init() {
		TextAsset ta = Resources.Load<TextAsset>("Strings");
		JSONNode json = JSON.Parse(ta.ToString());

		availableLanguages = new List<string>();
		foreach (string language in json["LanguageName"].Keys) {
			availableLanguages.Add(language);
		}

		Strings.values = new Dictionary<string, LocalizedString>();
		foreach (string key in json.Keys) {
			Strings.values[key] = new LocalizedString(json[key]);
		}

		_currentLanguage = PlayerPrefs.GetString(LANGUAGE_KEY, availableLanguages[0]);
		if (!availableLanguages.Contains(_currentLanguage)) {
			_currentLanguage = availableLanguages[0];
		}
	}
}
