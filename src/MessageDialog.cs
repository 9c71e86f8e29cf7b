/*
 * Shows a message with an icon chosen by Kind, and runs an optional callback on OK.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MessageDialog : WindowWithTop {
    public enum Kind {
        Default,
        Question,
        Lock,
        NoInternet,
        NoAds,
        GDPR,
        Hint,
        Skip,
        Time,
        BlitzEasy, BlitzHard, Themes,
        Daily,
        Rate
    }

    public Action OnOk;

    [Space]
    public Image icon;

    public Text message;

    [HideInInspector]
    public Kind kind = Kind.Default;
    [HideInInspector]
    public bool closeOnOk = true;

    protected override void Start() {
        base.Start();

        // kind is read here, so callers set it right after ShowWindow. Kind.NoInternet loads
        // Windows/Icons/nointernet_icon, and a missing sprite keeps the prefab icon.
        Sprite sprite = Resources.Load<Sprite>("Windows/Icons/" + kind.ToString().ToLower() + "_icon");
        if (sprite != null) {
            icon.sprite = sprite;
        }
    }

    public void OnOkButtonClick() {
        SoundManager.PlaySoundFX("tap");

        // Closing happens before OnOk and is skipped when closeOnOk is false.
        if (closeOnOk) {
            Close();
        }

        if (OnOk != null) {
            OnOk();
        }
    }
}
