using System.Collections;
using UnityEngine;

/// <summary>
/// The ThemesList scene: one item per theme that holds levels, cloned from a hidden template under
/// the same parent. Picking one shows its levels in the LevelsList scene.
/// </summary>
public class ThemesList: MonoBehaviour {

	public GameObject sourceThemeItem;

	// MonoBehaviour's methods

	void Start() {
		// The template stays hidden; only clones are shown.
		sourceThemeItem.SetActive(false);

		int index = 0;
		for (int i = 0; i < Profile.themes.Count; i++) {
			if (Profile.themes[i].levels.Count == 0) continue;

			GameObject go = Instantiate(sourceThemeItem);
			go.name = "ThemeItem" + index;
			go.transform.SetParent(sourceThemeItem.transform.parent, false);
			go.SetActive(true);

			ThemeItem item = go.GetComponent<ThemeItem>();
			item.index = index;
			item.theme = Profile.themes[i];
			item.OnSelect += OnThemeSelect;
			index++;
		}

		// The flag is set before showing, so the description opens by itself only on the first
		// visit.
		if (!Profile.themesDescriptionShown) {
			Profile.themesDescriptionShown = true;
			StartCoroutine(ShowDescriptionWindow());
		}
	}

	// Other methods

	IEnumerator ShowDescriptionWindow() {
		yield return new WaitForEndOfFrame();

		MessageDialog dialog = (MessageDialog) WindowsManager.ShowWindow("MessageDialog");
		dialog.kind = MessageDialog.Kind.Themes;
		dialog.message.text = Strings.Get("ThemesDescription_Message");
	}

	void OnThemeSelect(ThemeItem item) {
		SoundManager.PlaySoundFX("tap");
		Profile.currentTheme = item.theme;
		ScenesManager.LoadScene("LevelsList");
	}
}
