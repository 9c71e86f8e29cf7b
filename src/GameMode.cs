/// <summary>
/// Four play modes, Normal to Daily, with fixed codes 0 through 3.
/// </summary>
public enum GameMode {
  Normal = 0,
  Blitz = 1,
  Theme = 2,
  Daily = 3
}
