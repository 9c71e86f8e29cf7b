/*
 * Asks for GDPR consent and reports the answer through OnYes or OnNo after closing itself. Unless
 * it was opened from settings, it has no close button and ignores outside clicks, so an answer is
 * required.
 */
using System;
using UnityEngine;

public class GDPRWindow : WideWindow {
    public Action OnYes;
    public Action OnNo;

    [Space]
    public GameObject closeButton;

    [HideInInspector]
    public bool openFromSettings;

    protected override void Start() {
        base.Start();

        // The close button is only shown when openFromSettings is set before Start runs.
        closeButton.SetActive(openFromSettings);
    }

    public override void OnOutsideClick() {
        if(openFromSettings) {
            base.OnOutsideClick();
        }
    }

    public void OnLearnMoreLinkClick() {
        Application.OpenURL("https://gdpr-info.eu/");
    }

    public void OnNoButtonClick() {
        SoundManager.PlaySoundFX("tap");
        Close();
        if(OnNo != null) {
            OnNo();
        }
    }

    public void OnYesButtonClick() {
        SoundManager.PlaySoundFX("tap");
        Close();
        if(OnYes != null) {
            OnYes();
        }
    }

    public void OnCloseButtonClick() {
        SoundManager.PlaySoundFX("tap");
        Close();
    }
}
