/// <summary>
/// Two difficulty values, Easy and Hard, with fixed codes 0 and 1.
/// </summary>
public enum BlitzMode {
  Easy = 0,
  Hard = 1
}
