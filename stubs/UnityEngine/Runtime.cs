// Stand-in for the engine's services (UnityEngine): time, input, application, screen, quality, log,
// PlayerPrefs (a JSON file in the data folder), Resources (files in the output folder, prefabs from the
// host's table) and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Time
	{
		public static float time;
		public static float unscaledTime;
		public static float deltaTime;
		public static float unscaledDeltaTime;
		public static float timeScale = 1f;
	}

	public static class Input
	{
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>();
		public static bool multiTouchEnabled;

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		/// <summary>Host: the key reads as pressed during the next frame.</summary>
		public static void PressKey(KeyCode key) { pressed.Add(key); }

		internal static void NextFrame()
		{
			down = pressed;
			pressed = new HashSet<KeyCode>();
		}
	}

	public static class Application
	{
		static string dataPath;
		public static int targetFrameRate;
		public static bool runInBackground;
		public static string lastOpenedURL;
		public static bool isQuitting;

		/// <summary>The data folder: GAME_DATA_DIR when set, else "data" in the output folder; the host may set it.</summary>
		public static string persistentDataPath
		{
			get { return dataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(AppContext.BaseDirectory, "data"); }
			set { dataPath = value; }
		}

		public static void OpenURL(string url)
		{
			// Only records and prints the address, where Unity opens it in the browser.
			lastOpenedURL = url;
			Console.WriteLine("Open URL: " + url);
		}

		public static void Quit() { isQuitting = true; }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed portrait size, where Unity reports the real screen or window size.
		/// </summary>
		public static int width = 1080;
		public static int height = 1920;
	}

	public static class QualitySettings
	{
		public static int vSyncCount;
		public static string[] names = { "Low", "Medium", "High" };
		public static int level;
		public static void SetQualityLevel(int index) { level = index; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class PlayerPrefs
	{
		static JsonObject data;
		static string file;

		static JsonObject Data()
		{
			string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
			if (path != file)
			{
				file = path;
				data = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
			}
			return data;
		}

		static void Set(string key, JsonNode value)
		{
			Data()[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			// Each change is written to the file at once, while Unity's PlayerPrefs keeps changes
			// in memory until PlayerPrefs.Save or a normal quit.
			File.WriteAllText(file, data.ToJsonString());
		}

		static T Get<T>(string key, T defaultValue)
		{
			JsonNode node = Data()[key];
			if (node == null) return defaultValue;
			try { return node.GetValue<T>(); }
			catch (Exception) { return defaultValue; }
		}

		public static bool HasKey(string key) { return Data().ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (!Data().Remove(key)) return;
			File.WriteAllText(file, data.ToJsonString());
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, JsonValue.Create(value)); }
		public static void SetFloat(string key, float value) { Set(key, JsonValue.Create(value)); }
		public static void SetString(string key, string value) { Set(key, JsonValue.Create(value)); }
	}

	public static class Resources
	{
		/// <summary>
		/// A GameObject comes from the host's prefab table; a TextAsset, Sprite (PNG) or AudioClip (WAV) from
		/// Resources/&lt;path&gt;.&lt;any extension&gt; in the output folder; anything missing gives null.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(GameObject)) return Assets.prefab == null ? null : (T)(Object)Assets.prefab(path);
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string folder = Path.GetDirectoryName(full);
			if (!Directory.Exists(folder)) return null;
			foreach (string found in Directory.GetFiles(folder, Path.GetFileName(full) + ".*"))
			{
				string name = Path.GetFileNameWithoutExtension(found);
				if (typeof(T) == typeof(TextAsset)) return (T)(Object)new TextAsset(File.ReadAllText(found)) { name = name };
				if (typeof(T) == typeof(Sprite) && found.EndsWith(".png"))
				{
					Texture2D texture = new Texture2D(1, 1);
					texture.LoadImage(File.ReadAllBytes(found));
					return (T)(Object)Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.one * 0.5f);
				}
				if (typeof(T) == typeof(AudioClip) && found.EndsWith(".wav")) return (T)(Object)new AudioClip { name = name };
			}
			return null;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		static Scene active;

		public static Scene GetActiveScene() { return active; }

		/// <summary>Destroys every object not kept across loads, then builds the scene from the host's table.</summary>
		public static void LoadScene(string name)
		{
			// The new scene is built before LoadScene returns, while Unity finishes a LoadScene
			// call only in the next frame.
			Engine.ClearScene();
			active = new Scene { name = name };
			Assets.Place(Assets.scenes[name]());
			if (sceneLoaded != null) sceneLoaded(active, LoadSceneMode.Single);
		}
	}
}
