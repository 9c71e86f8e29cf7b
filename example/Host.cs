/*
 * Lists, as component types, the objects each scene starts with and the component each named
 * template field gets, then hands both tables to the Assets registry. Setup stores one factory per
 * scene, one component list per field name and the Prefab resolver. Boot runs Setup and then loads
 * the Boot scene, so Setup has to run before any scene or prefab is asked for. Prefab turns a
 * Backgrounds/ or Windows/ path into a built object, and gives a StoreWindow one child panel per
 * product type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The engine's part of the start: what the scene and prefab files would hold, in one table, and the boot.
/// </summary>
public static class Host
{
	/// <summary>
	/// Each scene maps to its objects, and each object is a list of component types; Setup names
	/// each object after its first type.
	/// </summary>
	static readonly Dictionary<string, Type[][]> scenes = new Dictionary<string, Type[][]>
	{
		{ "Boot", new[] { new[] { typeof(App), typeof(ScenesManager), typeof(AdsManager), typeof(PurchaseManager), typeof(FBManager), typeof(AppsFlyerManager), typeof(DailyLevels) }, new[] { typeof(WindowsManager) } } },
		{ "Lobby", new[] { new[] { typeof(Lobby) } } },
		{ "LevelsList", new[] { new[] { typeof(LevelsList) } } },
		{ "Level", new[] { new[] { typeof(Level) }, new[] { typeof(Tutorial) }, new[] { typeof(LevelCamera), typeof(Camera) } } },
		{ "ThemesList", new[] { new[] { typeof(ThemesList) }, new[] { typeof(BackButton) } } },
		{ "BrilaTor", new[] { new[] { typeof(BrilaTor), typeof(BrilaTorList) }, new[] { typeof(BackButton) } } },
		{ "About", new[] { new[] { typeof(BackButton) } } },
	};

	/// <summary>
	/// Several field names share a type: the completed, completed easy and completed hard item
	/// fields all get CompletedLevelItem.
	/// </summary>
	static readonly Dictionary<string, Type> templates = new Dictionary<string, Type>
	{
		{ "sourceSpriteImage", typeof(LevelSpriteImage) }, { "sourceColorImage", typeof(LevelColorImage) },
		{ "sourceLine", typeof(ConnectionLine) }, { "sourceCompletedLevelItem", typeof(CompletedLevelItem) },
		{ "sourceUncompletedLevelItem", typeof(UncompletedLevelItem) }, { "sourceLockedLevelItem", typeof(LockedLevelItem) },
		{ "sourceCompletedEasyLevelItem", typeof(CompletedLevelItem) }, { "sourceUncompletedEasyLevelItem", typeof(UncompletedLevelItem) },
		{ "sourceCompletedHardLevelItem", typeof(CompletedLevelItem) }, { "sourceUncompletedHardLevelItem", typeof(UncompletedLevelItem) },
		{ "sourceTimeEffect", typeof(BlitzTimeEffect) }, { "sourceScoreEffect", typeof(BlitzScoreEffect) },
		{ "sourceMessage", typeof(RecordMessage) }, { "sourceButton", typeof(LanguagesWindowButton) },
		{ "itemSource", typeof(AWGameItem) }, { "sourceThemeItem", typeof(ThemeItem) },
	};

	/// <summary>Registers the table with the engine.</summary>
	public static void Setup()
	{
		foreach (KeyValuePair<string, Type[][]> scene in scenes)
		{
			Type[][] objects = scene.Value;
			// The factory builds fresh objects on every call. For Level it gives three objects,
			// named Level, Tutorial and LevelCamera, and the last one carries both LevelCamera and
			// Camera.
			Assets.scenes[scene.Key] = () => Array.ConvertAll(objects, types => Assets.Build(types[0].Name, types));
		}
		// Each field name gets a one-element component array.
		foreach (KeyValuePair<string, Type> template in templates) Assets.fieldComponents[template.Key] = new[] { template.Value };
		Assets.prefab = Prefab;
	}

	static GameObject Prefab(string path)
	{
		// 12 is the length of "Backgrounds/", so "Backgrounds/Sea" builds an object named Sea with
		// LevelBackground.
		if (path.StartsWith("Backgrounds/")) return Assets.Build(path.Substring(12), typeof(LevelBackground));
		if (!path.StartsWith("Windows/")) return null;
		// 8 strips "Windows/". The rest must be a full type name in the assembly that holds
		// Window, else null is returned, as for a path with any other prefix.
		Type type = typeof(Window).Assembly.GetType(path.Substring(8));
		if (type == null) return null;
		GameObject window = Assets.Build(type.Name, type);
		if (type == typeof(StoreWindow))
		{
			// One child per enum value, in declaration order. Each child is told its product and
			// parented with false, so its world position is not kept.
			foreach (StoreProductPanel.ProductType product in Enum.GetValues(typeof(StoreProductPanel.ProductType)))
			{
				GameObject panel = Assets.Build(product.ToString(), typeof(StoreProductPanel));
				panel.GetComponent<StoreProductPanel>().product = product;
				panel.transform.SetParent(window.transform, false);
			}
		}
		return window;
	}

	/// <summary>Loads the boot scene; the game takes it from there.</summary>
	public static void Boot()
	{
		// Setup comes first so that the Boot scene's factory is registered by the time LoadScene
		// asks for it.
		Setup();
		UnityEngine.SceneManagement.SceneManager.LoadScene("Boot");
	}
}
