/*
 * Holds developer tools. They can reset all progress, mark all levels complete, switch to the next
 * skin, and reopen the GDPR choice. Both destructive actions ask for confirmation. Their dialogs
 * stay open after Yes while the profile changes and the Lobby scene loads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DevelopWindow : WideWindow {
    [Space]
    public Text skinLabel;

    protected override void Start() {
        base.Start();

        // The label shows the position of the current skin in Info.skins, not its name.
        skinLabel.text = Info.skins.IndexOf(Profile.currentSkin).ToString();
    }

    // callbacks...

    public void OnGDPRButtonClick() {
        SoundManager.PlaySoundFX("tap");

        AdsManager.ChangeGDPR(true);
    }

    public void OnResetButtonClick() {
        SoundManager.PlaySoundFX("tap");

        var dialog = (ConfirmDialog)WindowsManager.ShowWindow("ConfirmDialog");
        dialog.kind = MessageDialog.Kind.Question;
        dialog.message.text = (string)Strings.Get("ResetProgress_Message");
        dialog.closeOnYes = false;
        // Profile and ads state are both reset before the Lobby reloads, so the Lobby starts from
        // the cleared data.
        dialog.OnYes += () => {
            Profile.Reset();
            AdsManager.Reset();

            ScenesManager.LoadScene("Lobby");
        };
    }

    public void OnCompleteAllButtonClick() {
        SoundManager.PlaySoundFX("tap");

        var dialog = (ConfirmDialog)WindowsManager.ShowWindow("ConfirmDialog");
        dialog.kind = MessageDialog.Kind.Question;
        dialog.message.text = (string)Strings.Get("CompleteAllLevels_Message");
        dialog.closeOnYes = false;
        dialog.OnYes += () => {
            Profile.CompleteAll();

            ScenesManager.LoadScene("Lobby");
        };
    }

    public void OnSkinButtonClick() {
        SoundManager.PlaySoundFX("tap");

        Profile.currentSkin = Profile.nextSkin;
        // Reloading the current scene makes the newly chosen skin show.
        ScenesManager.LoadScene(ScenesManager.currentScene);
    }

    public void OnCloseButtonClick() {
        SoundManager.PlaySoundFX("tap");
        Close();
    }
}
