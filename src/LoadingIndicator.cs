using UnityEngine;

/// <summary>
/// A loading spinner; progress holds the share loaded so far, 0 to 1.
/// </summary>
public class LoadingIndicator: MonoBehaviour {

	public float progress;
}
