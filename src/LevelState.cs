/// <summary>
/// Progress of a level: uncompleted, completed or skipped, coded 0 to 2.
/// </summary>
public enum LevelState {
  Uncompleted = 0,
  Completed = 1,
  Skipped = 2
}
