using UnityEngine;

/// <summary>
/// Lives on the persistent App object. A scene load fades in, closes every window at once, loads
/// the scene and fades out; OnLoadComplete is raised when the fade is gone.
/// </summary>
public class ScenesManager: MonoBehaviour {

	public static System.Action OnLoadComplete;
	public static string currentScene;

	public ScenesFade fade;

	static ScenesManager instance;
	static string loadingScene;

	// MonoBehaviour's methods

	void Awake() {
		// A second App copy is destroyed by App.Awake, so only the first one is kept.
		if (instance == null) instance = this;
	}

	// Public methods

	/// <summary>
	/// A call while a load is running is ignored.
	/// </summary>
	public static void LoadScene(string name) {
		if (loadingScene != null) return;
		loadingScene = name;
		instance.fade.OnShowComplete += OnFadeShowComplete;
		instance.fade.Show();
	}

	// Fade events

	static void OnFadeShowComplete() {
		instance.fade.OnShowComplete -= OnFadeShowComplete;
		WindowsManager.HideAllWindows(true);
		UnityEngine.SceneManagement.SceneManager.LoadScene(loadingScene);
		currentScene = loadingScene;
		instance.fade.OnHideComplete += OnFadeHideComplete;
		instance.fade.Hide();
	}

	static void OnFadeHideComplete() {
		instance.fade.OnHideComplete -= OnFadeHideComplete;
		loadingScene = null;
		if (OnLoadComplete != null) OnLoadComplete();
	}
}
