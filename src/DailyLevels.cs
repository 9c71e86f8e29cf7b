/*
 * Downloads daily level data through one scene instance, whose static methods start coroutines on
 * it. LoadLevels fetches levels.json, removes escaping so embedded JSON strings become plain
 * objects, and hands the text to a callback. LoadBundle queues asset bundle requests and runs them
 * one at a time, each finished request starting the next. Loaded bundles are kept in a static
 * dictionary keyed by url, so repeat requests are answered from it. Both entry points need Awake
 * to have run first, and OnInit and isInited let callers wait for that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DailyLevels : MonoBehaviour {
  /// <summary>
  /// Raised once from Awake after the instance is set. Listeners added later miss it and should
  /// check isInited instead.
  /// </summary>
  public static System.Action OnInit;
  public static bool isInited { get; private set; }
  private static DailyLevels instance;
  /// <summary>
  /// Keyed by the relative url given to LoadBundle, not the full address. Being static, it outlives
  /// the instance.
  /// </summary>
  private static Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();
  private static List<BundleQueueInfo> bundleQueue = new List<BundleQueueInfo>();
  /// <summary>
  /// True while a download coroutine is waiting, so LoadNextBundle starts no second download.
  /// </summary>
  private static bool isBundleLoading = false;

  public static void LoadLevels(System.Action<DailyLevelsResult> successCallback, System.Action<DailyLevelsResult> errorCallback) {
    instance.StartCoroutine(instance._LoadLevels(successCallback, errorCallback));
  }

  public static void LoadBundle(string url, System.Action<DailyLevelsResult> successCallback, System.Action<DailyLevelsResult> errorCallback) {
    instance.AddBundleQueue(url, successCallback, errorCallback);
  }

  void Awake() {
    instance = this;
    isInited = true;
    if (OnInit != null) OnInit();
  }

  void OnDestroy() {
    instance = null;
    // Clears the flag so a later instance can start downloads, since the coroutine that would have
    // cleared it stops with this object.
    isBundleLoading = false;
  }

  private IEnumerator _LoadLevels(System.Action<DailyLevelsResult> successCallback, System.Action<DailyLevelsResult> errorCallback) {
    WWW www = new WWW(Settings.dailyLevelsUrl + "levels.json");
    yield return www;
    if (www.error != null) {
      DailyLevelsResult result = new DailyLevelsResult("error", www.error);
      if (errorCallback != null) errorCallback(result);
    } else {
      string levelsString = www.text;
      // Example: the raw text "d":"{\"a\":1}" becomes "d":"{"a":1}" once escaped quotes are
      // replaced, then "d":{"a":1}" and finally "d":{"a":1} once the quotes around the braces go.
      // This line first removes literal backslash-n pairs.
      levelsString = levelsString.Replace("\\n", string.Empty);
      levelsString = levelsString.Replace("\\\"", "\"");
      levelsString = levelsString.Replace("\"{" , "{");
      levelsString = levelsString.Replace("}\"", "}");
      DailyLevelsResult result = new DailyLevelsResult("success", levelsString);
      if (successCallback != null) successCallback(result);
    }
    www.Dispose();
  }

  private void AddBundleQueue(string url, System.Action<DailyLevelsResult> successCallback, System.Action<DailyLevelsResult> errorCallback) {
    bundleQueue.Add(new BundleQueueInfo(url, successCallback, errorCallback));
    LoadNextBundle();
  }

  private void LoadNextBundle() {
    // Returns while a download runs. That download calls this again when it finishes.
    if (isBundleLoading) return;
    if (bundleQueue.Count > 0) {
      BundleQueueInfo info = bundleQueue[0];
      bundleQueue.RemoveAt(0);
      StartCoroutine(_LoadBundle(info.url, info.successCallback, info.errorCallback));
    }
  }

  private IEnumerator _LoadBundle(string url, System.Action<DailyLevelsResult> successCallback, System.Action<DailyLevelsResult> errorCallback) {
    // A url already loaded is answered without a download. This branch has no yield, so it
    // finishes, and moves the queue on, inside the StartCoroutine call.
    if (assetBundles.ContainsKey(url)) {
      DailyLevelsResult result = new DailyLevelsResult("success", assetBundles[url]);
      if (successCallback != null) successCallback(result);
      LoadNextBundle();
    } else {
      isBundleLoading = true;
      // Wait for the Caching system to be ready
      while (!Caching.ready) yield return null;
      // Load the AssetBundle file from Cache if it exists with the same version or download and store it in the cache
      string platform = string.Empty;
      platform = "android/";
      // The address is the base url, a fixed android folder and the relative url.
      WWW www = WWW.LoadFromCacheOrDownload(Settings.dailyLevelsUrl + platform + url, 0);
      yield return www;
      if (www.error != null) {
        DailyLevelsResult result = new DailyLevelsResult("error", www.error);
        if (errorCallback != null) errorCallback(result);
      } else {
        AssetBundle bundle = www.assetBundle;
        // Downloads run one at a time and the dictionary is checked when a request is dequeued. A
        // url queued twice therefore finds the first result, so Add never meets a duplicate key.
        assetBundles.Add(url, bundle);
        DailyLevelsResult result = new DailyLevelsResult("success", bundle);
        if (successCallback != null) successCallback(result);
      }
      www.Dispose();
      // The flag is cleared before LoadNextBundle, or the next request could not start.
      isBundleLoading = false;
      LoadNextBundle();
    }
  }

  private class BundleQueueInfo {
    public string url;
    public System.Action<DailyLevelsResult> successCallback;
    public System.Action<DailyLevelsResult> errorCallback;
    public BundleQueueInfo(string url, System.Action<DailyLevelsResult> successCallback, System.Action<DailyLevelsResult> errorCallback) {
      this.url = url;
      this.successCallback = successCallback;
      this.errorCallback = errorCallback;
    }
  }
}

/// <summary>
/// Result passed to both callbacks. answer holds "success" or "error"; message carries the levels
/// text or the error text; assetBundle is set only for bundle successes.
/// </summary>
public class DailyLevelsResult {
  public AssetBundle assetBundle;
  public string answer = string.Empty; // success or error
  public string message = string.Empty;
  
  public DailyLevelsResult(string answer, string message) {
    this.answer = answer;
    this.message = message;
  }

  public DailyLevelsResult(string answer, AssetBundle assetBundle = null) {
    this.answer = answer;
    this.assetBundle = assetBundle;
  }
}
