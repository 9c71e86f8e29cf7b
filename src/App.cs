using DG.Tweening;
using UnityEngine;

public class App : MonoBehaviour
{
	public static App instance;

	/// <summary>
	/// Keeps the first App across scene loads; later copies are destroyed at once.
	/// </summary>
	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			DestroyImmediate(gameObject);
		}

		Application.targetFrameRate = 60;
		Application.runInBackground = true;
		Input.multiTouchEnabled = false;
		QualitySettings.vSyncCount = 0;

		// Selects the last quality level, the highest one defined in the project.
		QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);

		DOTween.Init();
	}

	void Start()
	{
		// These Init calls run in order, and Profile must be ready before levels are read below.
		Localizing.Init();
		Info.Init();
		Profile.Init();
		SocialManager.Init();
		SoundManager.Init();

		// A first level not yet completed means a new player, who goes straight into that level
		// instead of the lobby.
		if (Profile.levelsList.levels[0].state == LevelState.Uncompleted)
		{
			Profile.currentLevel = Profile.levelsList.levels[0];
			Profile.levelsList.LoadLevelInfo(Profile.currentLevel.id);
			ScenesManager.LoadScene("Level");
		}
		else
		{
			ScenesManager.LoadScene("Lobby");
		}
	}
}
