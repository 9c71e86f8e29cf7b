/*
 * Static catalog filled once by Init from two Resources text assets. skins supplies the special
 * and regular skin lists, and Levels/levels supplies the episodes and themes. The other methods
 * search these collections linearly. Level lookups scan every episode's levels in order and return
 * the first match. Init must run before any lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class Info {
  public enum SpecialSkinIndex {
    Lobby,
    LevelsEasy,
    LevelsHard,
    Themes,
    BrilaTor
  }
  public static List<SkinInfo> specialSkins;
  public static List<SkinInfo> skins;
  public static EpisodeInfo[] episodes;
  public static List<ThemeInfo> themes;
  public static int presetEasyLevelsCount { get; private set; }
  public static int presetHardLevelsCount { get; private set; }

  public static void Init() {
    // Skins info
    TextAsset ta = Resources.Load<TextAsset>("skins");
    JSONNode json = JSON.Parse(ta.ToString());
    specialSkins = new List<SkinInfo>();
    for (int i = 0; i < json["specialSkins"].Count; i ++) {
      SkinInfo skinInfo = new SkinInfo(json["specialSkins"][i]);
      specialSkins.Add(skinInfo);
    }
    json = JSON.Parse(ta.ToString());
    skins = new List<SkinInfo>();
    for (int i = 0; i < json["skins"].Count; i ++) {
      SkinInfo skinInfo = new SkinInfo(json["skins"][i]);
      skins.Add(skinInfo);
    }
    // Levels info
    ta = Resources.Load<TextAsset>("Levels/levels");
    json = JSON.Parse(ta.ToString());
    episodes = new EpisodeInfo[json["eps"].Count];
    for (int i = 0; i < json["eps"].Count; i ++) {
      EpisodeInfo episodeInfo = new EpisodeInfo(json["eps"][i]);
      episodes[i] = episodeInfo;
    }
    // At least two episodes are required, or these indexes are out of range. Their level counts
    // become the preset easy and hard counts.
    presetEasyLevelsCount = episodes[0].levels.Count;
    presetHardLevelsCount = episodes[1].levels.Count;
    // Themes info
    themes = new List<ThemeInfo>();
    // Themes come from the same levels JSON as the episodes.
    for (int i = 0; i < json["ths"].Count; i ++) {
      ThemeInfo themeInfo = new ThemeInfo(json["ths"][i]);
      themes.Add(themeInfo);
    }
  }

  public static SkinInfo GetNextSkin(SkinInfo skin) {
    // A skin not in the list gives -1 and so returns the first skin. Example: with 3 skins, index
    // 2 becomes 3, which equals Count and wraps to 0.
    int index = skins.IndexOf(skin);
    index ++;
    if (index == skins.Count) index = 0;
    return skins[index];
  }

  public static ThemeInfo GetTheme(string id) {
    for (int i = 0; i < themes.Count; i ++) {
      if (themes[i].id == id) return themes[i];
    }
    return null;
  }

  public static EpisodeInfo GetEpisode(string id) {
    for (int i = 0; i < episodes.Length; i ++) {
      if (episodes[i].id == id) return episodes[i];
    }
    return null;
  }

  public static int GetEpisodeIndex(string id) {
    for (int i = 0; i < episodes.Length; i ++) {
      if (episodes[i].id == id) return i;
    }
    // Returns -1 when no episode has the id; the other lookups return null instead.
    return -1;
  }

  public static EpisodeInfo GetEpisodeByLevel(string id) {
    for (int i = 0; i < episodes.Length; i ++) {
      for (int j = 0; j < episodes[i].levels.Count; j ++) {
        if (episodes[i].levels[j].id == id) return episodes[i];
      }
    }
    return null;
  }

  public static LevelIdInfo GetLevel(string id) {
    for (int i = 0; i < episodes.Length; i ++) {
      for (int j = 0; j < episodes[i].levels.Count; j ++) {
        if (episodes[i].levels[j].id == id) return episodes[i].levels[j];
      }
    }
    return null;
  }

  /// <summary>
  /// After an episode's last level comes the first level of the next episode, and after the last
  /// episode it wraps to episode 0. Example: with episodes of 2 and 3 levels, level 1 of episode 0
  /// gives nextJ 2, which equals Count, so the result is level 0 of episode 1.
  /// </summary>
  public static LevelIdInfo GetNextLevel(string id) {
    for (int i = 0; i < episodes.Length; i ++) {
      for (int j = 0; j < episodes[i].levels.Count; j ++) {
        if (episodes[i].levels[j].id == id) {
          int nextI = i;
          int nextJ = j;
          nextJ ++;
          if (nextJ == episodes[nextI].levels.Count) {
            nextJ = 0;
            nextI ++;
            if (nextI == episodes.Length) nextI = 0;
          }
          return episodes[nextI].levels[nextJ];
        }
      }
    }
    return null;
  }
  
  /// <summary>
  /// The id must belong to some level, since both lookups return null otherwise.
  /// </summary>
  public static string GetLevelPath(string id) {
    EpisodeInfo episodeInfo = GetEpisodeByLevel(id);
    LevelIdInfo levelInfo = GetLevel(id);
    return episodeInfo.path + "/" + levelInfo.path;
  }

  public static int GetLevelIndexInEpisode(string id) {
    EpisodeInfo episodeInfo = GetEpisodeByLevel(id);
    for (int i = 0; i < episodeInfo.levels.Count; i ++) {
      if (episodeInfo.levels[i].id == id) return i;
    }
    return -1;
  }

  /// <summary>
  /// Counts levels across episodes in order. Example: with episodes of 2 and 3 levels, index 3 is
  /// the second level of episode 1. Negative indexes and indexes past the total give null.
  /// </summary>
  public static LevelIdInfo GetLevelByGeneralIndex(int index) {
    int generalIndex = 0;
    for (int i = 0; i < episodes.Length; i ++) {
      for (int j = 0; j < episodes[i].levels.Count; j ++) {
        if (index == generalIndex) return episodes[i].levels[j];
        generalIndex ++;
      }
    }
    return null;
  }
}
