/*
 * Runs the Blitz mode HUD and timer: a per-level countdown whose leftover seconds become score,
 * then a shared time reserve that, once empty, pauses the game and offers extra time or the finish
 * window. Start reads the difficulty's limits and the reserve carried in Profile, and Update
 * drives whichever countdown is active. Stop is called from outside when a level ends; it turns
 * the remaining level time into score and flies animated numbers into the score label.
 * Profile.blitzTimeReserve and Profile.blitzScore are read and written here, so the reserve and
 * score carry over between levels. Outside Blitz mode the component deactivates itself.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlitzControl : MonoBehaviour
{
    public CanvasGroup skipButton;

    [Space]
    public Text scoreLabel;
    public Text scoreTitle;

    [Space]
    public Text timeLabel;
    public Text timeTitle;

    [Space]
    public Text levelLabel;

    [Space]
    public Transform timeToLevelIndicator;
    public Transform timeToLevelIndicatorFill;

    [Space]
    public Transform timeReserveIndicator;
    public Transform timeReserveIndicatorFill;

    [Space]
    public GameObject sourceTimeEffect;
    public GameObject sourceScoreEffect;

    [Space]
    public RecordMessages recordMessages;

    /// <summary>
    /// Set while the confirm dialog is up or after Stop; Update does nothing until UseTime clears
    /// it.
    /// </summary>
    bool isStopped = false;
    /// <summary>
    /// Time.time at which the current countdown phase began. It is reset when the phase switches
    /// and when extra time is granted, so elapsed time is measured from the latest start.
    /// </summary>
    float startTime;
    float timeToLevel;
    /// <summary>
    /// True while the per-level countdown runs, false once it has reached zero and the reserve
    /// counts down instead; OnLanguageChange uses it to choose the time title.
    /// </summary>
    bool isTimeToLevel = true;
    float totalTimeToLevel;
    float totalTimeReserve;
    float initTimeReserve;
    /// <summary>
    /// Last whole-second value for which a tick sound played, so each second at or below 10 ticks
    /// once although Update runs every frame.
    /// </summary>
    float prevTime;
    string levelText;

    void Start()
    {
        if (Profile.gameMode == GameMode.Blitz)
        {
            startTime = Time.time;
            sourceTimeEffect.SetActive(false);
            sourceScoreEffect.SetActive(false);

            if (Profile.blitzMode == BlitzMode.Easy)
            {
                totalTimeToLevel = Settings.blitzEasyTimeToLevel;
                totalTimeReserve = Settings.blitzEasyTimeReserve;
            }
            else if (Profile.blitzMode == BlitzMode.Hard)
            {
                totalTimeToLevel = Settings.blitzHardTimeToLevel;
                totalTimeReserve = Settings.blitzHardTimeReserve;
            }
            timeToLevel = totalTimeToLevel;
            prevTime = timeToLevel;
            // Reserve carried over from earlier levels. The reserve phase counts down from this
            // snapshot rather than from the live Profile value, which Update overwrites each
            // frame.
            initTimeReserve = Profile.blitzTimeReserve;

            float fill = Profile.blitzTimeReserve / totalTimeReserve;
            fill = Mathf.Clamp01(fill);
            timeReserveIndicatorFill.localScale = new Vector3(fill, 1f, 1f);
            // The reserve bar starts collapsed to 0.3 in height while the level timer is in front;
            // Update swaps the two bars' heights when the level timer runs out.
            timeReserveIndicator.localScale = new Vector3(1f, 0.3f, 1f);

            scoreLabel.text = Profile.blitzScore.ToString();
            timeLabel.text = totalTimeToLevel.ToString();

            StartCoroutine(InitLanguage());
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        Localizing.OnLanguageChange -= OnLanguageChange;
    }

    private IEnumerator InitLanguage()
    {
        // Localized text is first applied at the end of the frame, and only then is the handler
        // subscribed; OnDestroy removes it again.
        yield return new WaitForEndOfFrame();

        OnLanguageChange();
        Localizing.OnLanguageChange += OnLanguageChange;
    }

    void OnLanguageChange()
    {
        scoreTitle.text = Strings.Get("BlitzControl_ScoreTitle");

        if (isTimeToLevel)
        {
            timeTitle.text = Strings.Get("BlitzControl_TimeOnLevelTitle");
        }
        else
        {
            timeTitle.text = Strings.Get("BlitzControl_TimeReserveTitle");
        }

        // Shows levels played so far against that count plus the unsolved Blitz levels; e.g. 4
        // played and 6 unsolved give arguments 4 and 10.
        levelLabel.text = string.Format(Strings.Get("BlitzControl_Level"), (Profile.blitzLevelsCount), (Profile.blitzLevelsCount + Profile.unsolvedBlitzLevelIds.Count));
    }

    void Update()
    {
        if (Profile.gameMode != GameMode.Blitz)
        {
            return;
        }

        if (isStopped)
        {
            return;
        }

        if (isTimeToLevel)
        {
            float curTime = Time.time;
            // Remaining seconds are rounded to whole numbers, e.g. a 60 second limit after 12.4
            // seconds gives 47.6, shown as 48, then clamped between zero and the limit.
            timeToLevel = Mathf.Round(totalTimeToLevel - (curTime - startTime));
            timeToLevel = Mathf.Clamp(timeToLevel, 0f, totalTimeToLevel);
            float fill = timeToLevel / totalTimeToLevel;
            fill = Mathf.Clamp01(fill);
            timeToLevelIndicatorFill.localScale = new Vector3(fill, 1f, 1f);
            timeLabel.text = timeToLevel.ToString();

            // When the level timer hits zero, the reserve phase starts from this moment, the title
            // switches to the reserve wording and the bars trade heights. SetUpdate(true) lets the
            // tweens run even while Time.timeScale is 0.
            if (timeToLevel == 0f)
            {
                isTimeToLevel = false;
                startTime = Time.time;
                OnLanguageChange();
                timeToLevelIndicator.DOScaleY(0.3f, 0.5f).SetEase(Ease.OutCubic).SetUpdate(true);
                timeReserveIndicator.DOScaleY(1f, 0.5f).SetEase(Ease.OutCubic).SetUpdate(true);
            }

            // Ticks for each new second from 10 down; at zero the finish sound plays and prevTime
            // is set to the reserve so the reserve countdown's own ticks start fresh.
            if (prevTime > timeToLevel && timeToLevel <= 10)
            {
                prevTime = timeToLevel;
                if (timeToLevel > 0)
                {
                    SoundManager.PlaySoundFX("timer");
                }
                else
                {
                    SoundManager.PlaySoundFX("timer_finish");
                    prevTime = Profile.blitzTimeReserve;
                }                
            }
        }
        else
        {
            float curTime = Time.time;
            // Reserve is measured from initTimeReserve and written back to Profile every frame,
            // clamped to the difficulty's maximum.
            Profile.blitzTimeReserve = Mathf.Round(initTimeReserve - (curTime - startTime));
            Profile.blitzTimeReserve = Mathf.Clamp(Profile.blitzTimeReserve, 0f, totalTimeReserve);
            float fill = Profile.blitzTimeReserve / totalTimeReserve;
            fill = Mathf.Clamp01(fill);
            timeReserveIndicatorFill.localScale = new Vector3(fill, 1f, 1f);
            timeLabel.text = Profile.blitzTimeReserve.ToString();

            // An empty reserve stops the countdown and opens the confirm dialog; the sound check
            // below still runs in this frame, so the finish sound can play here.
            if (Profile.blitzTimeReserve == 0f)
            {
                isStopped = true;
                ShowTimeConfirmDialog();
            }

            if (prevTime > Profile.blitzTimeReserve && Profile.blitzTimeReserve <= 10)
            {
                prevTime = Profile.blitzTimeReserve;
                if (Profile.blitzTimeReserve > 0)
                {
                    SoundManager.PlaySoundFX("timer");
                }
                else
                {
                    SoundManager.PlaySoundFX("timer_finish");
                }                
            }
        }
    }

    /// <summary>
    /// Pauses the game by setting Time.timeScale to 0 and asks whether to spend extra time. Yes
    /// with a stored time charge spends one and resumes through UseTime. Yes with none opens the
    /// TimeWindow once the dialog hides. Any other close opens the finish window. The time scale is
    /// restored in OnHideComplete, before either follow-up window opens.
    /// </summary>
    public void ShowTimeConfirmDialog()
    {
        bool useTime = false;
        bool timeUsed = false;
        Time.timeScale = 0f;
        ConfirmDialog dialog = (ConfirmDialog)WindowsManager.ShowWindow("ConfirmDialog", false);
        dialog.kind = MessageDialog.Kind.Time;
        dialog.message.text = Strings.Get("TimeConfirm_Message");
        dialog.OnYes += () =>
        {
            useTime = true;
            if (Profile.timesCount > 0)
            {
                --Profile.timesCount;
                UseTime();
                timeUsed = true;
            }
        };
        dialog.OnNo += () =>
        {

        };
        dialog.OnHideComplete += delegate (Window window)
        {
            Time.timeScale = 1f;

            if (useTime)
            {
                if (!timeUsed)
                {
                    ShowTimeWindow();
                }
            }
            else
            {
                ShowFinishWindow();
            }
        };
    }

    /// <summary>
    /// Offers extra time in a second paused window; if OnUseTime has not fired by the time it
    /// hides, the run ends with the finish window.
    /// </summary>
    private void ShowTimeWindow()
    {
        bool timeUsed = false;

        Time.timeScale = 0f;
        TimeWindow timeWindow = (TimeWindow)WindowsManager.ShowWindow("TimeWindow", false);
        timeWindow.OnUseTime += delegate () {
            UseTime();

            timeUsed = true;
        };
        timeWindow.OnHideComplete += delegate (Window window)
        {
            Time.timeScale = 1f;
            if (!timeUsed)
            {
                ShowFinishWindow();
            }            
        };
    }

    private void ShowFinishWindow()
    {
        WindowsManager.ShowWindow("BlitzFinishWindow", false);
    }

    /// <summary>
    /// Refills the reserve to Settings.blitzReserveTime, restarts the reserve countdown from now
    /// and resets the tick tracking to the new value.
    /// </summary>
    private void UseTime()
    {
        isStopped = false;
        startTime = Time.time;
        Profile.blitzTimeReserve = Settings.blitzReserveTime;
        initTimeReserve = Profile.blitzTimeReserve;
        prevTime = Profile.blitzTimeReserve;
    }

    /// <summary>
    /// Ends the level's timing. If the level timer was still running, its whole remaining seconds
    /// are added to blitzScore and offered as the record for the current difficulty; the record
    /// setters keep it only if it is higher. The coroutines wait in real time, so they run even
    /// while Time.timeScale is 0.
    /// </summary>
    public void Stop()
    {
        if (Profile.gameMode != GameMode.Blitz)
        {
            return;
        }

        isStopped = true;

        if (isTimeToLevel)
        {
            int score = (int)timeToLevel;
            Profile.blitzScore += score;

            int curRecord = 0;
            if (Profile.blitzMode == BlitzMode.Easy)
            {
                Profile.blitzEasyRecord = Profile.blitzScore;
                curRecord = Profile.blitzEasyRecord;
            }
            else
            {
                Profile.blitzHardRecord = Profile.blitzScore;
                curRecord = Profile.blitzHardRecord;
            }

            StartCoroutine(ShowEffects());
            StartCoroutine(ShowRecordMessage());
            StartCoroutine(PlaySoundFX());
        }        

        skipButton.DOFade(0f, 0.5f).SetEase(Ease.OutCubic).SetUpdate(true);
    }

    private IEnumerator ShowEffects()
    {
        yield return new WaitForSecondsRealtime(0.5f);

        // Spreads the flying numbers over totalTimeReserve / 60 seconds, capped at 0.5 seconds
        // apart; e.g. a 60 second reserve and 20 seconds left give 1 / 20 = 0.05 seconds between
        // effects.
        float totalTime = totalTimeReserve / 60f;
        float delay = totalTime / timeToLevel;
        delay = Mathf.Min(delay, 0.5f);

        int count = (int)timeToLevel;
        // One effect per remaining second, labeled 1, 2, 3 and so on, while the time label counts
        // down to zero alongside.
        for (int i = 0; i < count; ++i)
        {
            ShowTimeEffect(i + 1);
            timeLabel.text = (timeToLevel - (i + 1)).ToString();
            yield return new WaitForSecondsRealtime(delay);
        }
    }

    private IEnumerator ShowRecordMessage()
    {
        yield return new WaitForSecondsRealtime(2f);

        // The record message appears at most once while blitzRecordMessageShown stays false, and
        // only when the score has beaten blitzPrevRecord.
        if (!Profile.blitzRecordMessageShown)
        {
            if (Profile.blitzScore > Profile.blitzPrevRecord)
            {
                Profile.blitzRecordMessageShown = true;
                recordMessages.ShowRecordMessage();
            }
        }
    }

    private IEnumerator PlaySoundFX()
    {
        yield return new WaitForSecondsRealtime(1.3f);
        SoundManager.PlaySoundFX("score");
    }

    void ShowTimeEffect(int value)
    {
        // Clones the hidden template under the same parent, starts it over the time label and
        // sends it toward the score label.
        GameObject effectGO = Instantiate(sourceTimeEffect);
        effectGO.transform.SetParent(sourceTimeEffect.transform.parent, false);
        effectGO.transform.position = timeLabel.transform.position;
        effectGO.SetActive(true);

        BlitzTimeEffect effect = effectGO.GetComponent<BlitzTimeEffect>();
		effect.OnComplete += OnTimeEffectComplete;
        effect.Show(value, scoreLabel.transform.position);
    }

    void OnTimeEffectComplete(BlitzTimeEffect timeEffect)
    {
        timeEffect.OnComplete -= OnTimeEffectComplete;

        // blitzScore already includes the whole bonus, so the label shows the old score plus this
        // effect's value. E.g. score 120 after adding 20 seconds gives 120 - 20 + 5 = 105 for the
        // fifth effect, counting up to 120.
        int curScore = (int)timeToLevel;
        int score = Profile.blitzScore - curScore + timeEffect.value;
        scoreLabel.text = score.ToString();

        GameObject effectGO = Instantiate(sourceScoreEffect);
        effectGO.transform.SetParent(sourceTimeEffect.transform.parent, false);
        effectGO.transform.position = scoreLabel.transform.position;
        effectGO.SetActive(true);

        BlitzScoreEffect effect = effectGO.GetComponent<BlitzScoreEffect>();
        effect.Show(score);
    }
}
