/*
 * Shows the name of its language and reports clicks to its owner.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LanguagesWindowButton : MonoBehaviour {
    public Action<LanguagesWindowButton> OnSelect;

    public Text label;

    [HideInInspector]
    public string language = string.Empty;

    private void Start() {
        if (string.IsNullOrEmpty(language)) { return; }
        // A button without a language keeps its label; otherwise the LanguageName entry is looked
        // up by that language.
        label.text = Strings.Get("LanguageName").values[language];
    }

    public void OnButtonClick() {
        if (OnSelect != null) {
            OnSelect(this);
        }
    }
}
