using UnityEngine;

/// <summary>
/// A button that goes back to its scene, the Lobby unless set otherwise.
/// </summary>
public class BackButton: MonoBehaviour {

	public string scene = "Lobby";

	public void OnButtonClick() {
		SoundManager.PlaySoundFX("tap");
		ScenesManager.LoadScene(scene);
	}
}
