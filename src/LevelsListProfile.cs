using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Progress of every level: one LevelProfile per level of Info.episodes, then the daily levels,
/// which are appended to their episodes in Info and kept in PlayerPrefs so they stay offline.
/// </summary>
public class LevelsListProfile {

	private const string DAILY_LEVELS_KEY = "DailyLevels";

	public System.Action OnDailyLevelsLoaded;
	public System.Action OnDailyLevelsLoadingError;

	public List<LevelProfile> levels;
	public int pageIndex;

	public bool isDailyLevelsLoaded { get; private set; }
	public bool hasNewDailyLevels;

	/// <summary>
	/// Needs Info.Init first. The saved daily levels are restored at once; the fresh list is asked
	/// for as soon as DailyLevels is up.
	/// </summary>
	public LevelsListProfile() {
		levels = new List<LevelProfile>();
		for (int i = 0; i < Info.episodes.Length; i++) {
			for (int j = 0; j < Info.episodes[i].levels.Count; j++) {
				levels.Add(new LevelProfile(Info.episodes[i].levels[j].id, LevelSource.Local));
			}
		}

		if (PlayerPrefs.HasKey(DAILY_LEVELS_KEY)) {
			AddDailyLevels(JSON.Parse(PlayerPrefs.GetString(DAILY_LEVELS_KEY)));
		}

		if (DailyLevels.isInited) LoadDailyLevels();
		else DailyLevels.OnInit += LoadDailyLevels;
	}

	public LevelProfile GetLevel(string id) {
		for (int i = 0; i < levels.Count; i++) {
			if (levels[i].id == id) return levels[i];
		}
		return null;
	}

	/// <summary>
	/// Loads the level's info if it is missing: a local level from Resources, a web one from its
	/// bundle, which must be loaded already (see LoadLevelBundle).
	/// </summary>
	public LevelProfile LoadLevelInfo(string id) {
		LevelProfile level = GetLevel(id);
		if (level.info == null) {
			if (level.source == LevelSource.Local) {
				string path = Info.GetLevelPath(id);
				TextAsset ta = Resources.Load<TextAsset>("Levels/" + path);
				level.info = new LevelInfo(path, JSON.Parse(ta.ToString()));
			} else if (level.assetBundle != null) {
				TextAsset ta = level.assetBundle.LoadAsset<TextAsset>("level");
				level.info = new LevelInfo(Info.GetLevel(id).path, JSON.Parse(ta.ToString()));
			}
		}
		return level;
	}

	/// <summary>
	/// On success the bundle and the info are set before success is called.
	/// </summary>
	public void LoadLevelBundle(string id, Action<DailyLevelsResult> success, Action<DailyLevelsResult> error) {
		LevelProfile level = GetLevel(id);
		LevelIdInfo levelIdInfo = Info.GetLevel(id);
		DailyLevels.LoadBundle(levelIdInfo.path, (DailyLevelsResult result) => {
			level.assetBundle = result.assetBundle;
			LoadLevelInfo(id);
			if (success != null) success(result);
		}, error);
	}

	public void Reset() {
		for (int i = 0; i < levels.Count; i++) {
			levels[i].state = LevelState.Uncompleted;
		}
	}

	public void CompleteAll() {
		for (int i = 0; i < levels.Count; i++) {
			levels[i].state = LevelState.Completed;
		}
	}

	// Daily levels

	public void LoadDailyLevels() {
		DailyLevels.OnInit -= LoadDailyLevels;
		DailyLevels.LoadLevels(OnDailyLevelsLoadSuccess, OnDailyLevelsLoadError);
	}

	void OnDailyLevelsLoadSuccess(DailyLevelsResult result) {
		if (AddDailyLevels(JSON.Parse(result.message))) {
			hasNewDailyLevels = true;
		}
		SaveDailyLevels();
		isDailyLevelsLoaded = true;
		if (OnDailyLevelsLoaded != null) OnDailyLevelsLoaded();
	}

	void OnDailyLevelsLoadError(DailyLevelsResult result) {
		if (OnDailyLevelsLoadingError != null) OnDailyLevelsLoadingError();
	}

	/// <summary>
	/// Appends each level of {"eps":[{"id":..,"lvs":[{LevelIdInfo}, ...]}]} that Info does not know
	/// yet to its episode and to levels. Returns whether any was new.
	/// </summary>
	bool AddDailyLevels(JSONNode json) {
		bool added = false;
		for (int i = 0; i < json["eps"].Count; i++) {
			JSONNode episodeNode = json["eps"][i];
			EpisodeInfo episode = Info.GetEpisode(episodeNode["id"]);
			if (episode == null) continue;
			for (int j = 0; j < episodeNode["lvs"].Count; j++) {
				LevelIdInfo levelIdInfo = new LevelIdInfo(episodeNode["lvs"][j]);
				if (Info.GetLevel(levelIdInfo.id) != null) continue;
				episode.levels.Add(levelIdInfo);
				levels.Add(new LevelProfile(levelIdInfo.id, LevelSource.Web));
				added = true;
			}
		}
		return added;
	}

	/// <summary>
	/// Saves every web level of every episode in the shape AddDailyLevels reads.
	/// </summary>
	void SaveDailyLevels() {
		string json = "{\"eps\":[";
		for (int i = 0; i < Info.episodes.Length; i++) {
			if (i > 0) json += ",";
			json += "{\"id\":\"" + Info.episodes[i].id + "\",\"lvs\":[";
			bool first = true;
			for (int j = 0; j < Info.episodes[i].levels.Count; j++) {
				LevelIdInfo levelIdInfo = Info.episodes[i].levels[j];
				if (GetLevel(levelIdInfo.id).source != LevelSource.Web) continue;
				if (!first) json += ",";
				first = false;
				json += levelIdInfo.GetJSON();
			}
			json += "]}";
		}
		json += "]}";
		PlayerPrefs.SetString(DAILY_LEVELS_KEY, json);
	}
}
