/*
 * Init must run before any effect is heard: until then, or while sound is off, PlaySoundFX does
 * nothing. The on/off setting is saved as 1 or 0 and read back by Init.
 */
using UnityEngine;

/// <summary>
/// Plays the sound effects from Resources/Sounds through one AudioSource kept across scenes.
/// </summary>
public static class SoundManager {

	private const string SOUND_KEY = "Sound";

	private static AudioSource audioSource;
	private static bool _soundEnabled = true;

	public static bool soundEnabled {
		get {
			return _soundEnabled;
		}
		set {
			_soundEnabled = value;
			PlayerPrefs.SetInt(SOUND_KEY, value ? 1 : 0);
		}
	}

	public static void Init() {
		GameObject go = new GameObject("SoundManager");
		audioSource = go.AddComponent<AudioSource>();
		Object.DontDestroyOnLoad(go);

		// No saved key means on; a saved 1 means on, and any other number means off.
		_soundEnabled = !PlayerPrefs.HasKey(SOUND_KEY) || PlayerPrefs.GetInt(SOUND_KEY) == 1;
	}

	public static void PlaySoundFX(string name) {
		if (!_soundEnabled || audioSource == null) return;
		AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
		// A name with no clip under Sounds is skipped without an error.
		if (clip != null) audioSource.PlayOneShot(clip);
	}
}
