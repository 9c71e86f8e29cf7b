/// <summary>
/// Fourteen named color slots, coded 0 to 13, covering backgrounds, images, window parts, buttons
/// and lists.
/// </summary>
public enum SkinColor {
  Background = 0,
  Images = 1,
  Selection = 2,
  WindowsBackground = 3,
  WindowsFrame = 4,
  WindowsText = 5,
  WindowsButtons = 6,
  WindowsSelection = 7,
  ListImages = 8,
  ListItems = 9,
  ListSelection = 10,
  ListFrame = 11,
  WindowsButtonsFill = 12,
  WindowsButtonsFrame = 13
}
