/*
 * Holds only inspector settings: a hotkey, a folder path and flags. It has no methods of its own.
 */
using UnityEngine;

public class ScreenShooter : MonoBehaviour {
    public KeyCode hotkey = KeyCode.F12;
    public string folder = "D:\\";
    [Space]
    public bool addBundleId = true;
    public bool addResolution = true;
    public bool addLanguage = true;
    public bool addDate = true;
    public bool addTime = true;
}
