/*
 * Holds a level's id, theme, path and localized title read from JSON, and writes them back with
 * GetJSON using the same short keys.
 */
using UnityEngine;
using SimpleJSON;

public class LevelIdInfo {
  public string id;
  public string theme;
  public string path;
  public LocalizedString title;
  
  public LevelIdInfo(JSONNode jsonNode) {
    id = jsonNode["id"];
    theme = jsonNode["th"];
    path = jsonNode["p"];
    // A missing t gives an empty LocalizedString rather than null, so GetJSON can always call
    // title.GetJSON.
    if (jsonNode["t"] != null) title = new LocalizedString(jsonNode["t"]);
    else title = new LocalizedString();
  }

  public string GetJSON() {
    string json = "{";
    json += "\"id\":\"" + id + "\",";
    json += "\"th\":\"" + theme + "\",";
    json += "\"p\":\"" + path + "\",";
    json += "\"t\":" + title.GetJSON();
    json += "}";
    return json;
  }
}
