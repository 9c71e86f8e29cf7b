/*
 * Holds player progress and settings as static state shared across the game. Init must run first:
 * it builds the level and theme lists, sets defaults and then overwrites them with any values
 * found in a JSON string stored in PlayerPrefs. Most counters and flags write that string again
 * whenever their value changes, and the hint, skip and time counters also raise change events.
 * Blitz session values such as score, reserve and unsolved level ids live in memory only; of the
 * Blitz data, the two records and the description flag are saved. Level queries combine the static
 * level info with each level's stored state.
 */
using UnityEngine;
using System.Collections.Generic;

public class Profile
{
    private const string PREFIX = "Profile";
    private const string INFO_VAR_NAME = "Info";

    /// <summary>
    /// Raised after the value has changed and been saved; assigning the same value again raises
    /// nothing.
    /// </summary>
    public static System.Action OnHintsCountChange;
    public static System.Action OnSkipsCountChange;
    public static System.Action OnTimesCountChange;
    public static System.Action OnSkinChange;

    private static bool _rateUsNeverShowAgain = false;
    private static int _rateUsShowedForLevel = 0;

	private static int _hintsCount = 3;
	private static int _skipsCount = 3;
	private static int _timesCount = 3;
    private static SkinInfo _currentSkin;

	public static LevelProfile currentLevel;
    public static LevelsListProfile levelsList;

    public static bool rateUsNeverShowAgain
    {
        get
        {
            return _rateUsNeverShowAgain;
        }

        set
        {
            if (_rateUsNeverShowAgain != value)
            {
                _rateUsNeverShowAgain = value;
                Profile.Save();
            }
        }
    }

    public static int rateUsShowedForLevel
    {
        get
        {
            return _rateUsShowedForLevel;
        }

        set
        {
            if (_rateUsShowedForLevel != value)
            {
                _rateUsShowedForLevel = value;
                Profile.Save();
            }
        }
    }

    public static int hintsCount
	{
		get
		{
            return _hintsCount;
		}

		set
		{
            if (_hintsCount != value)
            {
                _hintsCount = value;
                Profile.Save();

                if (OnHintsCountChange != null) OnHintsCountChange();
            }
		}
	}

	public static int skipsCount
	{
		get
		{
            return _skipsCount;
		}

		set
		{
            if (_skipsCount != value)
            {
                _skipsCount = value;
                Profile.Save();

                if (OnSkipsCountChange != null) OnSkipsCountChange();
            }
		}
	}

    public static int timesCount
    {
        get
        {
            return _timesCount;
        }

        set
        {
            if (_timesCount != value)
            {
                _timesCount = value;
                Profile.Save();

                if (OnTimesCountChange != null) OnTimesCountChange();
            }
        }
    }

    /// <summary>
    /// Changing the skin raises OnSkinChange but does not save, and the skin is not part of the
    /// saved JSON.
    /// </summary>
    public static SkinInfo currentSkin
    {
        get
        {
            return _currentSkin;
        }

        set
        {
            if (_currentSkin != value)
            {
                _currentSkin = value;
                if (OnSkinChange != null) OnSkinChange();
            }
        }
    }

    public static SkinInfo nextSkin
    {
        get
        {
            return Info.GetNextSkin(currentSkin);
        }
    }

    public static LevelProfile nextLevel
    {
        get
        {
            // Uses the static level info to find the id after the current level, then returns this
            // profile's entry for that id.
            return levelsList.GetLevel(Info.GetNextLevel(currentLevel.id).id);
        }
    }

	public static GameMode gameMode = GameMode.Normal;
	public static BlitzMode blitzMode = BlitzMode.Easy;

    public static int blitzLevelsCount = 0;
    public static float blitzTimeReserve = 0;
    public static List<string> unsolvedBlitzLevelIds = new List<string>();

    public static int blitzScore
    {
        get
        {
            return _blitzScore;
        }

        set
        {
            _blitzScore = value;
        }
    }
    public static int _blitzScore = 0;

    public static int blitzPrevRecord = 0;
    public static bool blitzRecordMessageShown = false;

    /// <summary>
    /// Accepts only higher values, so any score can be assigned as a candidate; a new record is
    /// reported through SocialManager and saved.
    /// </summary>
    public static int blitzEasyRecord
	{
		get
		{
            return _blitzEasyRecord;
		}

		set
		{
            if (value > _blitzEasyRecord)
            {
                _blitzEasyRecord = value;
                SocialManager.ReportEasyRecord();
                Profile.Save();
            }
        }
    }
    private static int _blitzEasyRecord = 0;

    public static int blitzHardRecord
    {
        get
        {
            return _blitzHardRecord;
        }

        set
        {
            if (value > _blitzHardRecord)
            {
                _blitzHardRecord = value;
                SocialManager.ReportHardRecord();
                Profile.Save();
            }
        }
    }
    private static int _blitzHardRecord = 0;

    public static bool blitzDescriptionShown
    {
        get
        {
            return _blitzDescriptionShown;
        }

        set
        {
            if (_blitzDescriptionShown != value)
            {
                _blitzDescriptionShown = value;
                Profile.Save();
            }
        }
    }
    private static bool _blitzDescriptionShown = false;

    public static bool dailyDescriptionShown
    {
        get
        {
            return _dailyDescriptionShown;
        }

        set
        {
            if (_dailyDescriptionShown != value)
            {
                _dailyDescriptionShown = value;
                Profile.Save();
            }
        }
    }
    private static bool _dailyDescriptionShown = false;

    public static bool themesDescriptionShown
    {
        get
        {
            return _themesDescriptionShown;
        }

        set
        {
            if (_themesDescriptionShown != value)
            {
                _themesDescriptionShown = value;
                Profile.Save();
            }
        }
    }
    private static bool _themesDescriptionShown = false;

	public static ThemeProfile currentTheme;
	public static List<ThemeProfile> themes;

    public static List<LevelProfile> dailyLevels;

    public static void Init()
	{
        // The first special skin becomes the current one on each Init.
        _currentSkin = Info.specialSkins[0];

        levelsList = new LevelsListProfile();
        levelsList.pageIndex = 0;

        themes = new List<ThemeProfile>();
		for(int i = 0; i < Info.themes.Count; ++i)
		{
			ThemeProfile theme = new ThemeProfile(Info.themes[i]);
			themes.Add(theme);
		}

		// The time counter is not reset here and keeps its current value unless the saved data has
		// one.
		_hintsCount = 3;
        _skipsCount = 3;

        _rateUsNeverShowAgain = false;
        _rateUsShowedForLevel = 0;

        // Each key is read only if present, so data saved without a key loads that field with its
        // default. Flags are stored as 1 or 0.
        if (PlayerPrefs.HasKey(PREFIX + "." + INFO_VAR_NAME))
        {
            string infoString = PlayerPrefs.GetString(PREFIX + "." + INFO_VAR_NAME);
            var infoNode = SimpleJSON.JSON.Parse(infoString);

            if(infoNode["hc"] != null)
            {
                _hintsCount = infoNode["hc"].AsInt;
            }

            if (infoNode["sc"] != null)
            {
                _skipsCount = infoNode["sc"].AsInt;
            }

            if (infoNode["tc"] != null)
            {
                _timesCount = infoNode["tc"].AsInt;
            }

            if (infoNode["rn"] != null)
            {
                _rateUsNeverShowAgain = infoNode["rn"].AsInt == 1;
            }

            if (infoNode["rl"] != null)
            {
                _rateUsShowedForLevel = infoNode["rl"].AsInt;
            }

            if (infoNode["be"] != null)
            {
                _blitzEasyRecord = infoNode["be"].AsInt;
            }

            if (infoNode["bh"] != null)
            {
                _blitzHardRecord = infoNode["bh"].AsInt;
            }

            if (infoNode["bs"] != null)
            {
                _blitzDescriptionShown = infoNode["bs"].AsInt == 1;
            }

            if (infoNode["ds"] != null)
            {
                _dailyDescriptionShown = infoNode["ds"].AsInt == 1;
            }

            if (infoNode["ts"] != null)
            {
                _themesDescriptionShown = infoNode["ts"].AsInt == 1;
            }
        }
    }

    public static void Save()
    {
        // Builds the JSON by hand with the short keys read in Init, e.g.
        // {"hc":3,"sc":3,"tc":3,"rn":0,...}.
        string str = "{";
        str += "\"hc\":" + _hintsCount + ",";            
        str += "\"sc\":" + _skipsCount + ",";
        str += "\"tc\":" + _timesCount + ",";
        str += "\"rn\":" + (_rateUsNeverShowAgain ? "1" : "0") + ",";
        str += "\"rl\":" + _rateUsShowedForLevel + ",";
        str += "\"be\":" + _blitzEasyRecord + ",";
        str += "\"bh\":" + _blitzHardRecord + ",";
        str += "\"bs\":" + (_blitzDescriptionShown ? 1 : 0) + ",";
        str += "\"ds\":" + (_dailyDescriptionShown ? 1 : 0) + ",";
        str += "\"ts\":" + (_themesDescriptionShown ? 1 : 0);
        str += "}";

        PlayerPrefs.SetString(PREFIX + "." + INFO_VAR_NAME, str);
    }

    /// <summary>
    /// Restores counters, records and flags to their defaults, clears level progress and saves at
    /// once; Blitz session values are left as they are.
    /// </summary>
    public static void Reset()
	{
        _hintsCount = 3;
        _skipsCount = 3;
        _timesCount = 3;

        _rateUsNeverShowAgain = false;
        _rateUsShowedForLevel = 0;

        _blitzEasyRecord = 0;
        _blitzHardRecord = 0;

        _blitzDescriptionShown = false;
        _dailyDescriptionShown = false;
        _themesDescriptionShown = false;

        levelsList.Reset();
        levelsList.pageIndex = 0;

        Profile.Save();
    }

    public static void CompleteAll()
    {
        levelsList.CompleteAll();
        levelsList.pageIndex = 0;
    }

    /// <summary>
    /// Counts only levels in the Completed state; skipped levels do not count.
    /// </summary>
    public static int GetNumberOfCompletedLevels()
    {
        int count = 0;
        for (int i = 0; i < Info.episodes.Length; ++i)
        {
            var episode = Info.episodes[i];
            for (int j = 0; j < episode.levels.Count; ++j)
            {
                LevelProfile levelProfile = levelsList.GetLevel(episode.levels[j].id);
                if (levelProfile.state == LevelState.Completed)
                {
                    ++count;
                }
            }
        }
        return count;
    }

    public static int GetNumberOfCompletedLevelsInEpisode(int episodeIndex)
    {
        var episode = Info.episodes[episodeIndex];

        int count = 0;
        for (int j = 0; j < episode.levels.Count; ++j)
        {
            LevelProfile levelProfile = levelsList.GetLevel(episode.levels[j].id);
            if (levelProfile.state == LevelState.Completed)
            {
                ++count;
            }
        }

        return count;
    }

	/// <summary>
	/// A level is locked only when it is not first in its episode, is neither skipped nor
	/// completed, and the level before it is still Uncompleted. E.g. the third level is open if the
	/// second was skipped.
	/// </summary>
	public static bool IsLevelLocked(LevelProfile level)
	{
		int index = Info.GetLevelIndexInEpisode(level.id);
		if(index == 0)
		{
			return false;
		}
		if(level.state == LevelState.Skipped || level.state == LevelState.Completed)
		{
			return false;
		}
		--index;
		var episode = Info.GetEpisodeByLevel(level.id);
		LevelProfile prevLevel = levelsList.GetLevel(episode.levels[index].id);
		return prevLevel.state == LevelState.Uncompleted;
    }

    /// <summary>
    /// Returns the first Uncompleted level of the episode; when every level is completed or skipped
    /// it falls back to the first level.
    /// </summary>
    public static LevelProfile GetLastLevelInEpisode(int episodeIndex)
    {
        LevelProfile lastLevel = null;
        for(int i = 0; i < Info.episodes[episodeIndex].levels.Count; ++i)
        {
            LevelProfile level = levelsList.GetLevel(Info.episodes[episodeIndex].levels[i].id);
            if (level.state == LevelState.Uncompleted)
            {
                lastLevel = level;
                break;
            }
        }

        if (lastLevel == null)
        {
            lastLevel = levelsList.GetLevel(Info.episodes[episodeIndex].levels[0].id);
        }

        return lastLevel;
    }

    /// <summary>
    /// Skipped levels count as not completed, and an episode with no levels counts as completed.
    /// </summary>
    public static bool IsEpisodeCompleted(int episodeIndex)
    {
        bool completed = true;
        for (int i = 0; i < Info.episodes[episodeIndex].levels.Count; ++i)
        {
            LevelProfile level = levelsList.GetLevel(Info.episodes[episodeIndex].levels[i].id);
            if (level.state != LevelState.Completed)
            {
                completed = false;
                break;
            }
        }

        return completed;
    }

	/// <summary>
	/// Each theme replaces its list rather than editing it, so a list obtained earlier keeps its
	/// old contents.
	/// </summary>
	public static void UpdateThemes()
	{
		for(int t = 0; t < themes.Count; ++t)
		{
			themes[t].UpdateLevels(levelsList.levels);
		}
	}
}

/// <summary>
/// Per-theme list of the player's completed levels, rebuilt by UpdateLevels.
/// </summary>
public class ThemeProfile
{
	public ThemeInfo info;
	public List<LevelProfile> levels;

	public ThemeProfile(ThemeInfo info)
	{
		this.info = info;
		levels = new List<LevelProfile>();
	}

    /// <summary>
    /// Walks all levels in order, so the rebuilt list keeps the order of levelsList.
    /// </summary>
    public void UpdateLevels(List<LevelProfile> allLevels)
    {
        levels = new List<LevelProfile>();
        for (int i = 0; i < allLevels.Count; ++i)
        {
            if (allLevels[i].state == LevelState.Completed)
            {
                // Levels with no static info entry are skipped; the rest are kept when their theme
                // id matches this theme's.
                LevelIdInfo levelInfo = Info.GetLevel(allLevels[i].id);
                if (levelInfo != null)
                {
                    if (levelInfo.theme == this.info.id)
                    {
                        levels.Add(allLevels[i]);
                    }
                }                                
            }
        }
    }
}
