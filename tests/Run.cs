using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game through the example's host, as a fresh start of the app: every static of the game
/// assembly (engine stand-in included) is reset, and the run gets its own data folder and web root.
/// </summary>
public static class Run
{
	public static string dataPath;

	/// <summary>A first start with an empty data folder; the shipped web content unless another root is given.</summary>
	public static void Fresh(string webRoot = null, Action beforeBoot = null)
	{
		dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Restart(webRoot, beforeBoot);
	}

	/// <summary>Starts the app again on the same data folder, as after quitting it; beforeBoot may set a stand-in's hook.</summary>
	public static void Restart(string webRoot = null, Action beforeBoot = null)
	{
		ResetStatics();
		Application.persistentDataPath = dataPath;
		if (webRoot != null) WWW.webRoot = webRoot;
		if (beforeBoot != null) beforeBoot();
		Host.Boot();
		Seconds(3f);
	}

	public static void Seconds(float seconds)
	{
		Engine.Run(seconds);
	}

	public static string scene { get { return SceneManager.GetActiveScene().name; } }

	/// <summary>The open window of the type, or null.</summary>
	public static T Window<T>() where T : Window
	{
		return (T)WindowsManager.GetOpenedWindow(typeof(T).Name);
	}

	public static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	/// <summary>A web root holding the shipped content plus the given files (path relative to the root, text).</summary>
	public static string WebRoot(params string[] pathAndText)
	{
		string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "www");
		CopyDirectory(Path.Combine(AppContext.BaseDirectory, "www"), root);
		for (int i = 0; i + 1 < pathAndText.Length; i += 2)
		{
			string file = Path.Combine(root, pathAndText[i]);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, pathAndText[i + 1]);
		}
		return root;
	}

	static void CopyDirectory(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
		foreach (string dir in Directory.GetDirectories(from)) CopyDirectory(dir, Path.Combine(to, Path.GetFileName(dir)));
	}

	static Dictionary<FieldInfo, object> initial;

	/// <summary>Puts every static of the game assembly back to its value at load; collections are copied afresh.</summary>
	static void ResetStatics()
	{
		if (initial == null)
		{
			initial = new Dictionary<FieldInfo, object>();
			foreach (Type type in typeof(App).Assembly.GetTypes())
			{
				if (type.Name.Contains('<') || type.IsGenericTypeDefinition) continue;
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) initial[f] = f.GetValue(null);
			}
		}
		foreach (KeyValuePair<FieldInfo, object> pair in initial)
		{
			object value = pair.Value;
			if (value is IEnumerable && !(value is string) && !(value is Array)) value = Activator.CreateInstance(value.GetType(), value);
			pair.Key.SetValue(null, value);
		}
	}
}
