/*
 * Reports app activation and gameplay events to the Facebook SDK. Awake initializes the SDK if
 * needed and marks the app active, and the same happens whenever the app resumes from pause. The
 * static Log methods can be called from anywhere; most build a parameter dictionary, and each
 * sends one named app event.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;

public class FBManager : MonoBehaviour
{
    public const string TutorialCompleted = "fb_mobile_tutorial_completed";

    public const string LevelCompleted = "fb_mobile_level_completed";
    public const string LevelSkipped = "fb_mobile_level_skipped";
    public const string AdViewed = "fb_mobile_ad_viewed";
    public const string ResetClicked = "fb_mobile_reset_clicked";
    public const string Episode = "fb_episode";
    public const string EpisodeUnlocked = "fb_mobile_episode_unlocked";

    /// <summary>
    /// Set in Awake to the most recently woken instance.
    /// </summary>
    private static FBManager instance;

    private void DebugLog(string str)
    {
    }

    void Awake()
    {
        instance = this;

        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            // Activation is passed as the init callback, so it waits for initialization to finish.
            FB.Init(() =>
            {
                FB.ActivateApp();
            });
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus is false when the app returns to the foreground.
        if (!pauseStatus)
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                FB.Init(() =>
                {
                    FB.ActivateApp();
                });
            }
        }
    }

    public static void LogTutorialCompleted(string levelId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // The level id is sent under fb_level; the completed, skipped and reset events use the
        // same key.
        parameters["fb_level"] = levelId;

        FB.LogAppEvent(TutorialCompleted, null, parameters);
    }

    public static void LogLevelCompleted(string levelId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["fb_level"] = levelId;

        FB.LogAppEvent(LevelCompleted, null, parameters);
    }

    public static void LogLevelSkipped(string levelId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["fb_level"] = levelId;

        FB.LogAppEvent(LevelSkipped, null, parameters);
    }

    public static void LogResetClicked(string levelId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["fb_level"] = levelId;

        FB.LogAppEvent(ResetClicked, null, parameters);
    }

    public static void LogEpisodeUnlocked(string episodeId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // The episode id goes under the Episode constant rather than fb_level.
        parameters[Episode] = episodeId;

        FB.LogAppEvent(EpisodeUnlocked, null, parameters);
    }

    public static void LogAdViewed()
    {
        FB.LogAppEvent(AdViewed);
    }
}
