/*
 * Settings panel: toggles sound, opens the language list, shows the GDPR button only when
 * AdsManager.euCountry is set, and opens the privacy policy page.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsWindow : WideWindow {
    [Space]
    public Text languageLabel;

    public GameObject soundOnIcon;
    public GameObject soundOffIcon;

    public GameObject gdprButton;

    protected override void Start() {
        base.Start();

        OnLanguageChange();
        Localizing.OnLanguageChange += OnLanguageChange;

        gdprButton.SetActive(AdsManager.euCountry);

        UpdateButtons();
    }

    protected override void OnDestroy() {
        Localizing.OnLanguageChange -= OnLanguageChange;

        base.OnDestroy();
    }

    private void OnLanguageChange() {
        // Capitalizes the first letter, so "english" becomes "English". The language string needs
        // at least one character.
        languageLabel.text = Localizing.currentLanguage.Substring(0, 1).ToUpper() + Localizing.currentLanguage.Substring(1);
    }

    private void UpdateButtons() {
        soundOnIcon.SetActive(SoundManager.soundEnabled);
        soundOffIcon.SetActive(!SoundManager.soundEnabled);
    }

    public void OnSoundButtonClick() {
        // The tap sound plays after the flip and the icon update, so it follows the new setting.
        SoundManager.soundEnabled = !SoundManager.soundEnabled;

        UpdateButtons();
        SoundManager.PlaySoundFX("tap");
    }

    public void OnLanguageButtonClick() {
        SoundManager.PlaySoundFX("tap");

        WindowsManager.ShowWindow("LanguagesWindow");
    }

    public void OnGDPRButtonClick() {
        SoundManager.PlaySoundFX("tap");
        // Passes true to AdsManager.ChangeGDPR; the consent handling itself happens there.
        AdsManager.ChangeGDPR(true);
    }

    public void OnPolicyButtonClick() {
        Application.OpenURL("https://games.example/privacy/");
    }

    public void OnCloseButtonClick() {
        SoundManager.PlaySoundFX("tap");
        Close();
    }
}
