/// <summary>
/// Two level origins, Local and Web, with fixed codes 0 and 1.
/// </summary>
public enum LevelSource {
  Local = 0,
  Web = 1
}
