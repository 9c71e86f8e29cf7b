/*
 * Shows the two daily levels, which are the last level of episode 0 (easy) and of episode 1
 * (hard). Each appears as an item cloned from a completed or an uncompleted template. The item
 * order fixes the index, so levelItems[0] is the easy level and levelItems[1] is the hard one. The
 * play buttons put the chosen level alone into Profile.dailyLevels. PlayLevel then either loads
 * the Level scene directly or first downloads the level's bundle behind a waiting window. If the
 * download fails, it shows a no-internet message instead. The description dialog opens by itself
 * only on the first visit.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;

public class DailyWindow : WideWindow {
    [Space]
    public GameObject sourceCompletedEasyLevelItem;
    public GameObject sourceUncompletedEasyLevelItem;
    [Space]
    public GameObject sourceCompletedHardLevelItem;
    public GameObject sourceUncompletedHardLevelItem;

    private List<LevelItem> levelItems;
    private WaitingWindow waitingWindow;

    protected override void Start() {
        base.Start();

        // The templates stay hidden and only their clones are shown.
        sourceCompletedEasyLevelItem.SetActive(false);
        sourceUncompletedEasyLevelItem.SetActive(false);
        sourceCompletedHardLevelItem.SetActive(false);
        sourceUncompletedHardLevelItem.SetActive(false);

        levelItems = new List<LevelItem>();

		LevelProfile levelEasy = Profile.levelsList.GetLevel(Info.episodes[0].levels[Info.episodes[0].levels.Count - 1].id); // ignore invalid episodeIndex
        // The easy item has to be added first, because OnEasyButtonClick reads index 0.
        LevelItem levelItem = AddLevelItem(0, levelEasy, sourceCompletedEasyLevelItem, sourceUncompletedEasyLevelItem);

        LevelProfile levelHard = Profile.levelsList.GetLevel(Info.episodes[1].levels[Info.episodes[1].levels.Count - 1].id); // ignore invalid episodeIndex
        levelItem = AddLevelItem(1, levelHard, sourceCompletedHardLevelItem, sourceUncompletedHardLevelItem);

        if(!Profile.dailyDescriptionShown) {
            Profile.dailyDescriptionShown = true;
            StartCoroutine(ShowDescriptionWindow());
        }
    }

    private IEnumerator ShowDescriptionWindow() {
        yield return new WaitForEndOfFrame();

        var dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog");
        dialog.kind = MessageDialog.Kind.Daily;
        dialog.message.fontSize = 48;
        dialog.message.text = (string)Strings.Get("DailyDescription_Message");
    }

    private LevelItem AddLevelItem(int index, LevelProfile level, GameObject sourceCompletedLevelItem, GameObject sourceUncompletedLevelItem) {
        GameObject source = sourceCompletedLevelItem;
        // Uncompleted and Skipped levels use the uncompleted template. Every other state uses the
        // completed one.
        if(level.state == LevelState.Uncompleted || level.state == LevelState.Skipped) {
            source = sourceUncompletedLevelItem;
        }

        GameObject itemGO = Instantiate(source);
        itemGO.name = "LevelItem" + index;
        // The clone goes under the template's own parent. Passing false keeps the prefab's local
        // layout instead of its world position.
        itemGO.transform.SetParent(source.transform.parent, false);
        itemGO.SetActive(true);

        LevelItem item = itemGO.GetComponent<LevelItem>();
        item.index = index;
        item.level = level;
        levelItems.Add(item);

        return item;
    }

    // callbacks...

    public void OnEasyButtonClick() {
        Profile.dailyLevels = new List<LevelProfile>();
        Profile.dailyLevels.Add(levelItems[0].level);
        PlayLevel();
    }

    public void OnHardButtonClick() {
        Profile.dailyLevels = new List<LevelProfile>();
        Profile.dailyLevels.Add(levelItems[1].level);
        PlayLevel();
    }

    private void PlayLevel() {
        LevelProfile level = Profile.dailyLevels[0];
        // A Local level or an already loaded bundle starts at once; otherwise the bundle is
        // downloaded first.
        if(level.source == LevelSource.Local) {
            Profile.gameMode = GameMode.Daily;
            Profile.currentLevel = level;
            ScenesManager.LoadScene("Level");
        }
        else {
            if(level.assetBundle != null) {
                Profile.gameMode = GameMode.Daily;
                Profile.currentLevel = level;
                ScenesManager.LoadScene("Level");
            }
            else {
                waitingWindow = (WaitingWindow)WindowsManager.ShowWindow("WaitingWindow");
                waitingWindow.message.text = (string)Strings.Get("LoadingLevel_Message");

                // On success the scene loads with the waiting window still open. On error the
                // waiting window is closed first and the error dialog takes its place.
                Profile.levelsList.LoadLevelBundle(level.id, (successResult) => {
                    Profile.gameMode = GameMode.Daily;
                    Profile.currentLevel = level;
                    ScenesManager.LoadScene("Level");
                }, (errorResult) => {
                    waitingWindow.Close();
                    waitingWindow = null;

                    MessageDialog dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog");
                    dialog.kind = MessageDialog.Kind.NoInternet;
                    dialog.message.text = (string)Strings.Get("LoadingLevel_Error");
                });
            }
        }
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
