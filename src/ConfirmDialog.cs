/*
 * Shows a yes/no question with an icon picked by kind. Each button plays a tap sound, closes the
 * dialog unless told not to, and then calls its callback if one is set.
 */
#pragma warning disable 0108

using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ConfirmDialog : WindowWithTop {
    public Action OnNo;
    public Action OnYes;

    [Space]
    public Image icon;
    public Text message;

    [HideInInspector]
    public MessageDialog.Kind kind;
    [HideInInspector]
    public bool closeOnNo = true;
    [HideInInspector]
    public bool closeOnYes = true;

    protected override void Start() {
        base.Start();

        // The icon is loaded from "Windows/Icons/" plus the lowercased kind plus "_icon". If no
        // such sprite exists, the prefab's sprite stays. Callers set kind right after ShowWindow,
        // before this Start runs.
        Sprite iconSprite = Resources.Load<Sprite>("Windows/Icons/" + kind.ToString().ToLower() + "_icon");
        if(iconSprite != null) {
            icon.sprite = iconSprite;
        }
    }

    public void OnNoButtonClick() {
        SoundManager.PlaySoundFX("tap");
        if(closeOnNo) {
            Close();
        }
        if(OnNo != null) {
            OnNo();
        }
    }

    public void OnYesButtonClick() {
        SoundManager.PlaySoundFX("tap");
        // With closeOnYes set to false, the dialog stays open while OnYes runs, for example while
        // a scene is loading.
        if(closeOnYes) {
            Close();
        }
        if(OnYes != null) {
            OnYes();
        }
    }
}
