/*
 * Shows the logo for two real-time seconds, then loads the Lobby.
 */
using System.Collections;

using UnityEngine;

public class Logo: MonoBehaviour {

	void Start() {
		StartCoroutine(LoadLobby());
	}

	IEnumerator LoadLobby() {
		yield return new WaitForSecondsRealtime(2);
		ScenesManager.LoadScene("Lobby");
	}
}
