/*
 * Holds a skin's background name and fourteen colors read from JSON. Each color is parsed with
 * MyUtils.HexToColor only when its key is present, and otherwise keeps its white default. GetColor
 * maps a SkinColor value to the matching field, so callers can pick a color by role without naming
 * fields.
 */
using UnityEngine;
using SimpleJSON;

public class SkinInfo {
  public string background;
  /// <summary>
  /// These white initializers are the fallback for every color key missing from the JSON, because
  /// the constructor only overwrites keys that are present.
  /// </summary>
  public Color backgroundColor = Color.white;
  public Color imagesColor = Color.white;
  public Color selectionColor = Color.white;
  /// <summary>
  /// Window colors: background, frame, text, buttons with their fill and frame, and selection.
  /// </summary>
  public Color windowsBackgroundColor = Color.white;
  public Color windowsFrameColor = Color.white;
  public Color windowsTextColor = Color.white;
  public Color windowsButtonsColor = Color.white;
  public Color windowsSelectionColor = Color.white;
  public Color windowsButtonsFillColor = Color.white;
  public Color windowsButtonsFrameColor = Color.white;
  /// <summary>
  /// List colors: images, items, selection and frame.
  /// </summary>
  public Color listImagesColor = Color.white;
  public Color listItemsColor = Color.white;
  public Color listSelectionColor = Color.white;
  public Color listFrameColor = Color.white;
  
  public SkinInfo(JSONNode jsonNode) {
    // The background is copied as given, with no presence check.
    background = jsonNode["background"];
    // Each color key is tested separately, so a JSON with only backgroundColor changes that one
    // field and leaves the other thirteen white.
    if (jsonNode["backgroundColor"] != null) backgroundColor = MyUtils.HexToColor(jsonNode["backgroundColor"]);
    if (jsonNode["imagesColor"] != null) imagesColor = MyUtils.HexToColor(jsonNode["imagesColor"]);
    if (jsonNode["selectionColor"] != null) selectionColor = MyUtils.HexToColor(jsonNode["selectionColor"]);
    if (jsonNode["windowsBackgroundColor"] != null) windowsBackgroundColor = MyUtils.HexToColor(jsonNode["windowsBackgroundColor"]);
    if (jsonNode["windowsFrameColor"] != null) windowsFrameColor = MyUtils.HexToColor(jsonNode["windowsFrameColor"]);
    if (jsonNode["windowsTextColor"] != null) windowsTextColor = MyUtils.HexToColor(jsonNode["windowsTextColor"]);
    if (jsonNode["windowsButtonsColor"] != null) windowsButtonsColor = MyUtils.HexToColor(jsonNode["windowsButtonsColor"]);
    if (jsonNode["windowsSelectionColor"] != null) windowsSelectionColor = MyUtils.HexToColor(jsonNode["windowsSelectionColor"]);
    if (jsonNode["windowsButtonsFillColor"] != null) windowsButtonsFillColor = MyUtils.HexToColor(jsonNode["windowsButtonsFillColor"]);
    if (jsonNode["windowsButtonsFrameColor"] != null) windowsButtonsFrameColor = MyUtils.HexToColor(jsonNode["windowsButtonsFrameColor"]);
    if (jsonNode["listImagesColor"] != null) listImagesColor = MyUtils.HexToColor(jsonNode["listImagesColor"]);
    if (jsonNode["listItemsColor"] != null) listItemsColor = MyUtils.HexToColor(jsonNode["listItemsColor"]);
    if (jsonNode["listSelectionColor"] != null) listSelectionColor = MyUtils.HexToColor(jsonNode["listSelectionColor"]);
    if (jsonNode["listFrameColor"] != null) listFrameColor = MyUtils.HexToColor(jsonNode["listFrameColor"]);
  }

  public Color GetColor(SkinColor skinColor) {
    // Any SkinColor value without a case below returns this white.
    Color color = Color.white;
    switch (skinColor) {
      case SkinColor.Background: color = backgroundColor; break;
      case SkinColor.Images: color = imagesColor; break;
      case SkinColor.Selection: color = selectionColor; break;
      case SkinColor.WindowsBackground: color = windowsBackgroundColor; break;
      case SkinColor.WindowsFrame: color = windowsFrameColor; break;
      case SkinColor.WindowsText: color = windowsTextColor; break;
      case SkinColor.WindowsButtons: color = windowsButtonsColor; break;
      case SkinColor.WindowsSelection: color = windowsSelectionColor; break;
      case SkinColor.WindowsButtonsFill: color = windowsButtonsFillColor; break;
      case SkinColor.WindowsButtonsFrame: color = windowsButtonsFrameColor; break;
      case SkinColor.ListImages: color = listImagesColor; break;
      case SkinColor.ListItems: color = listItemsColor; break;
      case SkinColor.ListSelection: color = listSelectionColor; break;
      case SkinColor.ListFrame: color = listFrameColor; break;
    }
    return color;
  }
}
