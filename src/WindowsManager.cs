/*
 * A single persistent manager that loads window prefabs from Resources under Windows/ by type
 * name, keeps one instance per type, and tracks opened windows in order, the last being the
 * topmost. Static methods forward to the instance, so it must have run Awake before any call.
 * Showing moves a window to the end of the list and its transform to the last sibling; hiding
 * removes it from the list, while destruction, triggered when a window's hide completes, removes
 * it from the cache. Escape is routed to the topmost window's OnOutsideClick.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public enum WindowKind {
  Window,
  Dialog
}

public class WindowsManager : MonoBehaviour {

  public static System.Action<Window, bool> OnWindowShow = null;
  public static System.Action<Window, bool> OnWindowHide = null;
  public static System.Action<bool> OnAllWindowsHide = null;

  public static WindowsManager instance = null;

  static bool mShown = false;
  public static bool shown {
    get { return mShown; }
  }

  public Canvas windowsCanvas;
  public Transform windowsLayer;
  public Transform dialogsLayer;

  /// <summary>
  /// Windows by type, from creation until destruction, including while they animate their hide.
  /// </summary>
  private Dictionary<string, Window> windows;
  /// <summary>
  /// Opened windows in show order; the last entry receives Escape.
  /// </summary>
  private List<Window> openedWindows;
  
  private void Awake() {
    // The first manager becomes the instance and survives scene loads; any later one is destroyed
    // at once.
    if(instance == null) {
      instance = this;
      DontDestroyOnLoad(gameObject);
    }
    else {
      DestroyImmediate(gameObject);
    }
    windows = new Dictionary<string, Window>();
    openedWindows = new List<Window>();
  }

  private void OnDestroy() {
    if(instance == this) {
      instance = null;
    }
  }

  private void Update() {
    if(Input.GetKeyDown(KeyCode.Escape) && openedWindows.Count > 0) {
      openedWindows[openedWindows.Count - 1].OnOutsideClick();
    }
  }

  private bool _IsWindowOpened(string type) {
    bool opened = false;
    for(int i = 0; i < openedWindows.Count; i++) {
      if(openedWindows[i].type == type) {
        opened = true;
        break;
      }
    }
    return opened;
  }

  private Window _GetOpenedWindow(string type) {
    for(int i = 0; i < openedWindows.Count; i++) {
      if(openedWindows[i].type == type) {
        return openedWindows[i];
      }
    }
    return null;
  }

  private int _openedWindowsCount {
    get{ return openedWindows.Count; }
  }

  /// <summary>
  /// Returns the live list, not a copy, so changes by callers affect the manager.
  /// </summary>
  public List<Window> _GetOpenedWindows() {
    return openedWindows;
  }

  /// <summary>
  /// Returns the cached window when present, so each type has at most one instance; kind only picks
  /// the parent layer for a new one.
  /// </summary>
  private Window _CreateWindow(string type, WindowKind kind) {
    if(windows.ContainsKey(type)) {
      return windows[type];
    }
    Transform parent = null;
    switch(kind) { 
      case WindowKind.Window: parent = windowsLayer; break;
      case WindowKind.Dialog: parent = dialogsLayer; break;
    }
    string typeStr = type.ToString();
    // Load path is Windows/ plus the type, so WaitingWindow loads Windows/WaitingWindow.
    GameObject windowObj = Instantiate<GameObject>(Resources.Load<GameObject>("Windows/" + typeStr));
    windowObj.name = typeStr;
    windowObj.transform.SetParent(parent, false);
    Window window = windowObj.GetComponent<Window>();
    window.type = type;
    windows.Add(type, window);
    return window;
  }

  private void _DestroyWindow(Window window) {
    windows.Remove(window.type);
    Destroy(window.gameObject);
  }

  private Window _ShowWindow(string type, WindowKind kind, bool immediate = false) {
    bool deferred = false;
    Window window = null;
    if(windows.ContainsKey(type)) {
      window = windows[type];
    }
    else {
      window = _CreateWindow(type, kind);
    }
    // Remove then Add moves an already opened window to the top instead of listing it twice; its
    // Show then returns early.
    openedWindows.Remove(window);
    openedWindows.Add(window);
    window.transform.SetAsLastSibling();
    // deferred is always false here, so windows skip the 0.4-second delay.
    window.Show(immediate, deferred);
    if(OnWindowShow != null) {
      OnWindowShow(window, immediate);
    }
    return window;
  }

  private void _HideWindow(Window window, bool immediate = false) {
    // The window stays cached until its hide completes and calls DestroyWindow.
    window.Hide(immediate);
    openedWindows.Remove(window);
    if(OnWindowHide != null) {
      OnWindowHide(window, immediate);
    }
  }

  private void _HideAllWindows(bool immediate = false) {
    // Iterates a copy, so handlers run during Hide can't change the list being looped over.
    Window[] windows = openedWindows.ToArray();
    for(int i = 0; i < windows.Length; i++) {
      windows[i].Hide(immediate);
    }
    openedWindows.Clear();
    if(OnAllWindowsHide != null) {
      OnAllWindowsHide(immediate);
    }
  }

  /// <summary>
  /// True only when no window exists at all, counting ones still animating their hide, which
  /// differs from an empty opened list.
  /// </summary>
  public static bool isAllWindowsClosed {
    get{ return instance.windows.Count == 0; }
  }

  public static bool IsWindowOpened(string type) {
    return instance._IsWindowOpened(type);
  }

  public static Window GetOpenedWindow(string type) {
    return instance._GetOpenedWindow(type);
  }

  public static int openedWindowsCount {
    get{ return instance._openedWindowsCount; }
  }

  public static List<Window> GetOpenedWindows() {
    return instance._GetOpenedWindows();
  }

  public static void DestroyWindow(Window window) {
    instance._DestroyWindow(window);
  }

  public static Window ShowWindow(string type, bool immediate = false) {
    return instance._ShowWindow(type, WindowKind.Window, immediate);
  }

  public static Window ShowDialog(string type, bool immediate = false) {
    return instance._ShowWindow(type, WindowKind.Dialog, immediate);
  }

  public static void HideWindow(Window window, bool immediate = false) {
    instance._HideWindow(window, immediate);
  }

  public static void HideAllWindows(bool immediate = false) {
    instance._HideAllWindows(immediate);
  }

}
