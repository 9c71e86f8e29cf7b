using UnityEngine;

/// <summary>
/// Marks the screen's safe area; LevelBackground reads its RectTransform's anchors.
/// </summary>
public class SafeArea: MonoBehaviour {
}
