/*
 * Shows the blitz lobby with the record and rules for each mode. Its Easy and Hard buttons set up
 * a fresh run in Profile before they load the Level scene. Each button resets the level count, the
 * score and the time reserve. It stores the current record of that mode as blitzPrevRecord, which
 * BlitzFinishWindow later compares with the score. It also fills the pool of unsolved level ids
 * from the episodes that mode uses. The description dialog opens by itself only the first time,
 * and after that only from the help button.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BlitzWindow : WideWindow {
    [Space]
    public Text easyRecord;
    public Text easyDescription;
    [Space]
    public Text hardRecord;
    public Text hardDescription;

    protected override void Start() {
        base.Start();

        easyRecord.text = string.Format((string)Strings.Get("BlitzWindow_EasyRecord"), Profile.blitzEasyRecord);
        // The Easy reserve is shown in minutes as a fraction, so 90 seconds shows as 1.5. The Hard
        // reserve below is floored, so 150 seconds shows as 2.
        easyDescription.text = string.Format((string)Strings.Get("BlitzWindow_EasyDescription"), Settings.blitzEasyTimeToLevel, Settings.blitzEasyTimeReserve / 60f);

        hardRecord.text = string.Format((string)Strings.Get("BlitzWindow_HardRecord"), Profile.blitzHardRecord);
        hardDescription.text = string.Format((string)Strings.Get("BlitzWindow_HardDescription"), Settings.blitzHardTimeToLevel, Mathf.Floor(Settings.blitzHardTimeReserve / 60f));

        if(!Profile.blitzDescriptionShown) {
            // The flag is set before the dialog opens, so the description opens by itself once per
            // profile even if it is closed at once.
            Profile.blitzDescriptionShown = true;
            StartCoroutine(ShowDescriptionWindow());
        }
    }

    private IEnumerator ShowDescriptionWindow() {
        // The dialog opens after the current frame ends rather than inside this window's Start.
        yield return new WaitForEndOfFrame();

        var dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog");
        dialog.kind = MessageDialog.Kind.BlitzEasy;
        RectTransformUtils.SetWidth((RectTransform)dialog.message.transform, 900f);
        dialog.message.fontSize = 44;
        dialog.message.text = (string)Strings.Get("BlitzDescription_Message");
    }

    public void OnEasyButtonClick() {
        SoundManager.PlaySoundFX("tap");

        Profile.gameMode = GameMode.Blitz;
        Profile.blitzMode = BlitzMode.Easy;
        Profile.blitzLevelsCount = 0;
        Profile.blitzScore = 0;
        Profile.blitzTimeReserve = Settings.blitzEasyTimeReserve;
        Profile.blitzPrevRecord = Profile.blitzEasyRecord;
        Profile.blitzRecordMessageShown = false;

        Profile.unsolvedBlitzLevelIds = new System.Collections.Generic.List<string>();
        // Easy draws from episode 0 alone. Hard, below, draws from episodes 0 and 1, so its pool
        // holds the Easy levels too.
        for(int e = 0; e <= 0; e++) { // easy
            for(int i = 0; i < Info.episodes[e].levels.Count; i++) {
                Profile.unsolvedBlitzLevelIds.Add(Info.episodes[e].levels[i].id);
            }
        }

        ScenesManager.LoadScene("Level");
    }

    public void OnHardButtonClick() {
        SoundManager.PlaySoundFX("tap");

        Profile.gameMode = GameMode.Blitz;
        Profile.blitzMode = BlitzMode.Hard;
        Profile.blitzLevelsCount = 0;
        Profile.blitzScore = 0;
        Profile.blitzTimeReserve = Settings.blitzHardTimeReserve;
        Profile.blitzPrevRecord = Profile.blitzHardRecord;
        Profile.blitzRecordMessageShown = false;

        Profile.unsolvedBlitzLevelIds = new System.Collections.Generic.List<string>();
        for(int e = 0; e <= 1; e++) {
            for(int i = 0; i < Info.episodes[e].levels.Count; i++) {
                Profile.unsolvedBlitzLevelIds.Add(Info.episodes[e].levels[i].id);
            }
        }

        ScenesManager.LoadScene("Level");
    }

    public void OnHelpButtonClick() {
        SoundManager.PlaySoundFX("tap");
        StartCoroutine(ShowDescriptionWindow());
    }

    public void OnCloseButtonClick() {
        SoundManager.PlaySoundFX("tap");
        Close();
    }
}
