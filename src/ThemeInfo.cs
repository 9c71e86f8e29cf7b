/*
 * Holds a theme's id, a localized title that is empty when t is absent, and a color parsed from c
 * without a presence check.
 */
using UnityEngine;
using SimpleJSON;

public class ThemeInfo {
  public string id;
  public LocalizedString title;
  public Color color;
  
  public ThemeInfo(JSONNode jsonNode) {
    id = jsonNode["id"];
    if (jsonNode["t"] != null) title = new LocalizedString(jsonNode["t"]);
    else title = new LocalizedString();
    color = MyUtils.HexToColor(jsonNode["c"]);
  }
}
