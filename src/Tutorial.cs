/*
 * Guides the first two Normal-mode levels with a sliding message, and on level "1" also with a
 * hand pointer on the next image to tap. After one realtime second it subscribes to the Level
 * selection and move events. Each selection change chooses the message text from the number of
 * selected images. It either swaps the message by hiding and reshowing it, or hides it once all
 * images are selected. On level "1", UpdatePointer points first at image 0, then at image 1, and
 * later, after a five-second timer, at the next image in order.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

/// <summary>
/// Runs only for Normal mode levels "1" and "2", and disables itself otherwise.
/// </summary>
public class Tutorial : MonoBehaviour
{
    public HandPointer handPointer;
    public TutorialMessage tutorialMessage;

    private float delayFactor;
    private Tween delayTween;

    private int prevSelectedCount = -1;

    private void Start()
    {
        // Level ids are compared as strings, so only the ids "1" and "2" start the tutorial.
        if(Profile.gameMode == GameMode.Normal && (Profile.currentLevel.id == "1" || Profile.currentLevel.id == "2"))
        {
            StartCoroutine(Init());
            Localizing.OnLanguageChange += OnLanguageChange;
            // Called once directly so the message text is set before the message first appears.
            OnLanguageChange();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if(delayTween != null)
        {
            delayTween.Kill();
        }
        // Removing a handler that was never added has no effect, so these lines work even if Init
        // never subscribed.
        Level.OnSelectionChanged -= OnLevelSelectionChanged;
        Level.OnImagesMoveComplete -= OnLevelImagesMoveComplete;
        Localizing.OnLanguageChange -= OnLanguageChange;
    }

    private IEnumerator Init()
    {
        // The events are hooked only after one realtime second; the direct call below then applies
        // whatever selection exists at that point.
        yield return new WaitForSecondsRealtime(1f);
        Level.OnSelectionChanged += OnLevelSelectionChanged;
        Level.OnImagesMoveComplete += OnLevelImagesMoveComplete;
        OnLevelSelectionChanged();
        UpdatePointer();
    }

    private void OnLevelSelectionChanged()
    {
        if (Profile.currentLevel.id == "1")
        {
            // Counts of 2 or more are treated as 2, matching the three message texts for none, one
            // and more selected; the message is swapped only when this value changes.
            int changeCount = Mathf.Min(Level.instance.selectedImages.Count, 2);
            if (delayTween != null)
            {
                delayTween.Kill();
            }
            // Every change cancels any pending delayed pointer and hides the pointer;
            // UpdatePointer may show it again.
            handPointer.Hide();
            if (Level.instance.selectedImages.Count < Level.instance.images.Count)
            {
                if (prevSelectedCount != changeCount)
                {
                    prevSelectedCount = changeCount;
                    if (tutorialMessage.shown)
                    {
                        // A message that is showing slides out first, and OnMessageHideComplete
                        // then shows it again with new text; that handler removes itself so it
                        // runs only once.
                        tutorialMessage.Hide();
                        tutorialMessage.OnHideComplete += OnMessageHideComplete;
                    }
                    else
                    {
                        StartCoroutine(ShowMessage());
                    }
                }
                // With nothing selected, the pointer stays hidden until a later UpdatePointer
                // call, such as the one on images move complete.
                if (changeCount > 0)
                {
                    UpdatePointer();
                }
            }
            else
            {
                tutorialMessage.Hide();
            }
        }
        else
        {
            // Level "2" shows only one fixed message, and only while the selection is incomplete.
            if (Level.instance.selectedImages.Count < Level.instance.images.Count)
            {
                if (!tutorialMessage.shown)
                {
                    StartCoroutine(ShowMessage());
                }
            }
            else
            {
                tutorialMessage.Hide();
            }
        }
        
    }

    private void OnLevelImagesMoveComplete()
    {
        UpdatePointer();
    }

    private void OnMessageHideComplete()
    {
        tutorialMessage.OnHideComplete -= OnMessageHideComplete;
        StartCoroutine(ShowMessage());
    }

    private IEnumerator ShowMessage()
    {
        // The text is refreshed after the end-of-frame wait, just before the message slides in.
        yield return new WaitForEndOfFrame();
        OnLanguageChange();
        tutorialMessage.Show();
    }

    private void OnLanguageChange()
    {
        if(Profile.currentLevel.id == "1")
        {
            // Message1 is a format string that is filled with the level's title.
            if (Level.instance.selectedImages.Count == 0)
            {
                LevelIdInfo id = Info.GetLevel(Profile.currentLevel.id);
                tutorialMessage.message.text = string.Format(Strings.Get("Tutorial_Message1"), id.title);
            }
            else if (Level.instance.selectedImages.Count == 1)
            {
                tutorialMessage.message.text = Strings.Get("Tutorial_Message2");
            }
            else
            {
                tutorialMessage.message.text = Strings.Get("Tutorial_Message3");
            }
        }
        else
        {
            tutorialMessage.message.text = Strings.Get("Tutorial_Message4");
        }
    }

    private void UpdatePointer()
    {
        if(Profile.currentLevel.id == "1")
        {
            if (Level.instance.selectedImages.Count == 0)  //should point start image
            {
                // imagePositions is indexed by the image's slot, so the pointer goes to where the
                // image currently sits, not to its place in the order.
                handPointer.Show(Level.instance.imagePositions[Level.instance.images[0].positionIndex]);
            }
            else if (Level.instance.selectedImages.Count == 1) //should point second image if first is selected
            {
                // The second image is pointed at only when the one selected image is image 0.
                if (Level.instance.selectedImages[0].index == 0)
                {
                    handPointer.Show(Level.instance.imagePositions[Level.instance.images[1].positionIndex]);
                }
            }
            else //should point next in sequence image if finished chain is touched
            {
                // The pointer moves on only while the selection is in order, judged by the last
                // selected image's index being count-1; for example, 3 selected with the last at
                // index 2 qualifies.
                if (Level.instance.selectedImages.Count < Level.instance.images.Count && Level.instance.selectedImages[Level.instance.selectedImages.Count - 1].index == Level.instance.selectedImages.Count - 1)
                {
                    if (delayTween != null) delayTween.Kill();
                    delayFactor = 0f;
                    // Tweens a throwaway factor from 0 to 1 over five realtime seconds and serves
                    // only as a timer that calls ShowHandPointer.
                    delayTween = DOTween.To(() => delayFactor, x => delayFactor = x, 1f, 5f).SetUpdate(true).OnComplete(ShowHandPointer);
                }
            }
        }        
    }

    private void ShowHandPointer()
    {
        delayTween = null;
        // Points at the image whose order index equals the selected count, that is, the next image
        // in sequence.
        handPointer.Show(Level.instance.imagePositions[Level.instance.images[Level.instance.selectedImages.Count].positionIndex]);
    }
}
