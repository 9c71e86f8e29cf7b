using UnityEngine;

/// <summary>
/// A level's progress. The state is saved in PlayerPrefs at once on every change, so it survives a
/// restart; info and assetBundle are loaded on demand.
/// </summary>
public class LevelProfile {

	private const string PREFIX = "Level";

	public string id;
	public LevelSource source;
	public AssetBundle assetBundle;
	public LevelInfo info;

	private LevelState _state = LevelState.Uncompleted;

	public LevelState state {
		get {
			return _state;
		}
		set {
			if (_state != value) {
				_state = value;
				PlayerPrefs.SetInt(PREFIX + "." + id, (int)value);
			}
		}
	}

	public LevelProfile(string id, LevelSource source) {
		this.id = id;
		this.source = source;
		if (PlayerPrefs.HasKey(PREFIX + "." + id)) {
			_state = (LevelState)PlayerPrefs.GetInt(PREFIX + "." + id);
		}
	}
}
