/*
 * Downloads a JSON list of games and builds a description for each game except the one whose id
 * matches gameId. Start reads the last stored revision and starts the download; the coroutine
 * parses the response and raises OnLoadComplete, or raises OnLoadError. isNew is true when the
 * downloaded revision differs from the stored one and stays true until SetShown. Load goes through
 * instance, so it needs Start to have run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class BrilaTor : MonoBehaviour
{
	public delegate void EventHandler();
	public static event EventHandler OnLoadComplete;
	public static event EventHandler OnLoadError;

	const string BRILATOR_URL = "https://promo.example/games/gamesandroid.json";
	const string BRILATOR_PLAYERPREFS_KEY = "BrilaTor";

	static BrilaTor instance;

	public static bool isLoaded { get; private set; }
	public static bool isNew { get; private set; }

	public static void SetShown()
	{
		isNew = false;
	}

	public static List<GameDescription> descriptions;

	public string gameId;

	/// <summary>
	/// loadStarted blocks overlapping downloads and is cleared when the response arrives, so Load
	/// can retry after an error.
	/// </summary>
	bool loadStarted;
	int storedRevision;

	void Start()
	{
		instance = this;

		storedRevision = 0;
		if (PlayerPrefs.HasKey(BRILATOR_PLAYERPREFS_KEY))
		{
			storedRevision = PlayerPrefs.GetInt(BRILATOR_PLAYERPREFS_KEY);
		}
		Load();
	}

	public static void Load()
	{
		instance._Load();
	}

	void _Load()
	{
		if (loadStarted) return;

		loadStarted = true;
		StartCoroutine(LoadWeb());
	}

	IEnumerator LoadWeb()
	{
		WWW www = new WWW(BRILATOR_URL);
		yield return www;

		loadStarted = false;

		// Success means an empty error; isLoaded is set before parsing and raising the event.
		if (string.IsNullOrEmpty(www.error))
		{
			isLoaded = true;
			ParseJSON(www.text);
			if (OnLoadComplete != null) OnLoadComplete();
		}
		else
		{
			if (OnLoadError != null) OnLoadError();
		}
		www.Dispose();
	}

	void ParseJSON(string text)
	{
		var data = JSON.Parse(text);

		int revision = data["revision"].AsInt;
		isNew = revision != storedRevision;
		// The new revision is stored at once: stored 3, downloaded 4 sets isNew and stores 4, so
		// the next run with the same file gets false.
		PlayerPrefs.SetInt(BRILATOR_PLAYERPREFS_KEY, revision);
		storedRevision = revision;

		// Replaced on each successful load, never appended to.
		descriptions = new List<GameDescription>();
		for (int i = 0; i < data["games"].Count; i++)
		{
			string id = data["games"][i]["id"];
			// Skips this game's own entry, so descriptions may be one shorter than the list.
			if (gameId != id)
			{
				GameDescription description = new GameDescription();
				var game = data["games"][i];
				description.id = game["id"];
				description.image = new ImageDescription();
				description.image.url = new LocalizedString(game["image"]["url"]);
				description.image.width = game["image"]["width"].AsInt;
				description.image.height = game["image"]["height"].AsInt;
				description.icon = new ImageDescription();
				description.icon.url = new LocalizedString(game["icon"]["url"]);
				description.icon.width = game["icon"]["width"].AsInt;
				description.icon.height = game["icon"]["height"].AsInt;
				description.title = new LocalizedString(game["title"]);
				description.description = new LocalizedString(game["description"]);
				description.link = new LocalizedString(game["link"]);
				descriptions.Add(description);
			}
		}
	}

	public class ImageDescription
	{
		public LocalizedString url;
		public int width;
		public int height;
	}

	public class GameDescription
	{
		public string id;

		public ImageDescription image;
		public ImageDescription icon;
		public LocalizedString title;
		public LocalizedString description;
		public LocalizedString link;
	}
}
