/*
 * Parses one image of a level from short JSON keys, with defaults for absent keys: a sprite kind,
 * no flip, scale 1, a finish scale equal to scale, angles from -45 to 45, and white with colorize
 * off.
 */
using UnityEngine;
using SimpleJSON;

public class ImageInfo {
  public enum Kind {
    Sprite,
    Color
  }

  public enum Flip {
    None,
    Horizontal,
    Vertical
  }

  public Kind kind;
  public string path;
  public Flip flip;
  public float scale;
  public float finishScale;
  public float minAngle;
  public float maxAngle;
  public bool colorize;
  public Color color;
  
  public ImageInfo(JSONNode jsonNode) {
    kind = Kind.Sprite;
    if (jsonNode["k"] != null) {
      string kindString = jsonNode["k"];
      // Any k value other than c keeps Sprite.
      if (kindString == "c") kind = Kind.Color;
    }
    path = jsonNode["p"];
    if (jsonNode["f"] != null) {
      string flipString = jsonNode["f"];
      // An absent or unknown f leaves the enum default, None.
      if (flipString == "h") flip = Flip.Horizontal;
      else if (flipString == "v") flip = Flip.Vertical;
    }
    scale = 1f;
    if (jsonNode["s"] != null) scale = jsonNode["s"].AsFloat;
    // Copied after s is read, so an entry with s of 2 and no fs gets a finishScale of 2.
    finishScale = scale;
    if (jsonNode["fs"] != null) finishScale = jsonNode["fs"].AsFloat;
    minAngle = -45f;
    if (jsonNode["minA"] != null) minAngle = jsonNode["minA"].AsFloat;
    maxAngle = 45f;
    if (jsonNode["maxA"] != null) maxAngle = jsonNode["maxA"].AsFloat;
    colorize = false;
    color = Color.white;
    if (jsonNode["c"] != null) {
      colorize = true;
      color = MyUtils.HexToColor(jsonNode["c"]);
    }
  }
}
