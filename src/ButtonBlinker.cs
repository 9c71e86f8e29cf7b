using UnityEngine;

/// <summary>
/// Marks a blinking button; nothing calls it.
/// </summary>
public class ButtonBlinker: MonoBehaviour {
}
