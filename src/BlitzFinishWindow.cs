/*
 * Shows the result of a finished blitz run. The Hard mode gets its own large icon, and the run's
 * score is written into the record for the mode that was played. The message then either announces
 * a new record or sets the score beside the previous record, which BlitzWindow captured when the
 * run began. Clicking outside the window does nothing, so the only way out is the OK button, which
 * returns to the Lobby.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlitzFinishWindow : WindowWithTop {
    [Space]
    public Image icon;
    public Text message;

    protected override void Start() {
        base.Start();

        // The Easy mode keeps whatever icon sprite the prefab already has.
        if(Profile.blitzMode == BlitzMode.Hard) {
            Sprite iconSprite = Resources.Load<Sprite>("Windows/Icons/blitzhard_icon_large");
            icon.sprite = iconSprite;
        }

        int prevScore = Profile.blitzPrevRecord;
        int score = Profile.blitzScore;
        if(Profile.blitzMode == BlitzMode.Easy) {
            Profile.blitzEasyRecord = score;
        }
        else {
            Profile.blitzHardRecord = score;
        }
        // Only a strictly higher score counts as a record, so a score equal to the old record
        // takes the two-number message.
        if(prevScore < score) {
            string ending = MyUtils.GetNumericEnding(score, (string)Strings.Get("Point_One"), (string)Strings.Get("Point_Two"), (string)Strings.Get("Point_Five"));
            message.text = string.Format((string)Strings.Get("BlitzFinishWindow_RecordMessage"), score, ending);
        }
        else {
            string scoreEbding = MyUtils.GetNumericEnding(score, (string)Strings.Get("Point_One"), (string)Strings.Get("Point_Two"), (string)Strings.Get("Point_Five"));
            string recordEnding = MyUtils.GetNumericEnding(prevScore, (string)Strings.Get("Point_One"), (string)Strings.Get("Point_Two"), (string)Strings.Get("Point_Five"));
            message.text = string.Format((string)Strings.Get("BlitzFinishWindow_Message"), score, scoreEbding, prevScore, recordEnding);
        }
    }

    /// <summary>
    /// This is left empty so that a click outside does not close the window.
    /// </summary>
    public override void OnOutsideClick() {
    }

    public void OnOkButtonClick() {
        SoundManager.PlaySoundFX("tap");

        ScenesManager.LoadScene("Lobby");
    }
}
