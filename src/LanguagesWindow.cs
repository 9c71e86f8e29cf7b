/*
 * Builds one button per available language by cloning a hidden template, and switches the current
 * language when one is picked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LanguagesWindow : WideWindow {
    [Space]
    public GameObject sourceButton;

    private List<LanguagesWindowButton> buttons;

    protected override void Start() {
        base.Start();

        sourceButton.SetActive(false);

        buttons = new List<LanguagesWindowButton>();
        for (int i = 0; i < Localizing.availableLanguages.Count; i++) {
            GameObject go = Instantiate(sourceButton) as GameObject;
            go.name = "Button" + i;
            // Passing false keeps the template's local layout under the same parent.
            go.transform.SetParent(sourceButton.transform.parent, false);
            go.SetActive(true);

            LanguagesWindowButton button = go.GetComponent<LanguagesWindowButton>();
            button.language = Localizing.availableLanguages[i];
            button.OnSelect += OnButtonSelect;

            buttons.Add(button);
        }
    }

    /// <summary>
    /// Setting currentLanguage is the whole effect; the window closes right after.
    /// </summary>
    private void OnButtonSelect(LanguagesWindowButton button) {
        SoundManager.PlaySoundFX("tap");

        Localizing.currentLanguage = button.language;

        Close();
    }
}
