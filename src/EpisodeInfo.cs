/*
 * Holds one episode parsed from JSON: its id, its path, a localized title and the levels under
 * lvs, turned in array order into LevelIdInfo entries.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class EpisodeInfo {
  public string id;
  public string path;
  public LocalizedString title;
  public List<LevelIdInfo> levels;

  public EpisodeInfo(JSONNode jsonNode) {
    id = jsonNode["id"];
    path = jsonNode["p"];
    title = new LocalizedString(jsonNode["t"]);
    levels = new List<LevelIdInfo>();
    for (int i = 0; i < jsonNode["lvs"].Count; i ++) {
      LevelIdInfo level = new LevelIdInfo(jsonNode["lvs"][i]);
      levels.Add(level);
    }
  }
}
