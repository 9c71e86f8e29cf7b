/*
 * Pause menu for a running level. It shows the episode title and the level number, refreshes them
 * when the language changes, and sends the exit and skip buttons to different places depending on
 * Profile.gameMode.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PauseWindow : WideWindow {
    [Space]
    public Text episodeTitle;
    public Text levelLabel;

    private EpisodeInfo episodeInfo;

    protected override void Start() {
        base.Start();

        // The episode is found once; OnLanguageChange only reads its title again.
        episodeInfo = Info.GetEpisodeByLevel(Profile.currentLevel.id);

        OnLanguageChange();
        Localizing.OnLanguageChange += OnLanguageChange;
    }

    protected override void OnDestroy() {
        Localizing.OnLanguageChange -= OnLanguageChange;

        base.OnDestroy();
    }

    private void OnLanguageChange() {
        string title = (string)episodeInfo.title;
        episodeTitle.text = title.ToUpper();

        int levelIndex = Info.GetLevelIndexInEpisode(Profile.currentLevel.id);
        // The index starts at zero, so the first level shows as 1.
        levelLabel.text = string.Format((string)Strings.Get("PauseWindow_Level"), levelIndex + 1);
    }

    public void OnExitButtonClick() {
        SoundManager.PlaySoundFX("tap");

        // Blitz opens BlitzFinishWindow instead of leaving, Daily returns to Lobby, and Normal and
        // Theme go to LevelsList.
        if (Profile.gameMode == GameMode.Normal) {
            ScenesManager.LoadScene("LevelsList");
        } else if (Profile.gameMode == GameMode.Blitz) {
            WindowsManager.ShowWindow("BlitzFinishWindow");
        } else if (Profile.gameMode == GameMode.Theme) {
            ScenesManager.LoadScene("LevelsList");
        } else if (Profile.gameMode == GameMode.Daily) {
            ScenesManager.LoadScene("Lobby");
        }
    }

    public void OnContinueButtonClick() {
        SoundManager.PlaySoundFX("tap");
        Close();
    }

    public void OnSkipButtonClick() {
        SoundManager.PlaySoundFX("tap");

        // In Normal mode, the last level of the episode returns to the list, a completed level
        // moves on, and otherwise SkipWindow decides. For example, with 10 levels, index 9 counts
        // as the last.
        if (Profile.gameMode == GameMode.Normal) {
            if (Info.GetLevelIndexInEpisode(Profile.currentLevel.id) == Info.episodes[Profile.levelsList.pageIndex].levels.Count - 1) {
                ScenesManager.LoadScene("LevelsList");
            } else {
                if (Profile.currentLevel.state == LevelState.Completed) {
                    Level.instance.PlayNextLevel();
                } else {
                    WindowsManager.ShowWindow("SkipWindow");
                }
            }
        } else if (Profile.gameMode == GameMode.Blitz) {
            // Blitz always goes through SkipWindow; Theme and Daily move on directly.
            WindowsManager.ShowWindow("SkipWindow");
        } else if (Profile.gameMode == GameMode.Theme) {
            Level.instance.PlayNextLevel();
        } else if (Profile.gameMode == GameMode.Daily) {
            Level.instance.PlayNextLevel();
        }
    }
}
