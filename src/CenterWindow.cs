/*
 * Shows and hides a window by fading a background and a content container together while the
 * container scales. Awake sets the starting state: both objects are inactive and transparent, and
 * the container is at minScale. ShowWindow animates from there, and HideWindow animates back. The
 * show and hide complete steps are driven by the container's fade tween, or are called at once
 * when immediate is set. Hiding always ends by asking WindowsManager to destroy the window.
 */
using DG.Tweening;
using UnityEngine;

public class CenterWindow : Window {
    public CanvasGroup background;
    public CanvasGroup container;

    protected float showDuration = 0.2f;
    protected float hideDuration = 0.2f;
    protected float minScale = 0.9f;

    /// <summary>
    /// The show tweens start from this state. Without it the window would appear at once at full
    /// size.
    /// </summary>
    protected override void Awake() {
        background.gameObject.SetActive(false);
        background.alpha = 0f;
        container.gameObject.SetActive(false);
        container.alpha = 0f;
        container.transform.localScale = Vector3.one * minScale;
    }

    protected override void ShowWindow(bool immediate = false) {
        DispatchOnShowStart();

        background.gameObject.SetActive(true);
        container.gameObject.SetActive(true);
        if(immediate) {
            background.alpha = 1f;
            container.transform.localScale = Vector3.one;
            container.alpha = 1f;
            ShowWindowComplete();
        }
        else {
            // SetUpdate(true) runs the tweens on unscaled time, so windows still animate while
            // Time.timeScale is 0.
            background.DOFade(1f, showDuration).SetUpdate(true).SetEase(Ease.OutCubic);
            container.transform.DOScale(Vector3.one, showDuration).SetUpdate(true).SetEase(Ease.OutCubic);
            // Only the container fade carries the completion callback. All three tweens share
            // showDuration, so they finish together.
            container.DOFade(1f, showDuration).SetUpdate(true).SetEase(Ease.OutCubic).OnComplete(ShowWindowComplete);
        }
    }

    protected override void ShowWindowComplete() {
        showComplete = true;
        DispatchOnShowComplete();
    }

    protected override void HideWindow(bool immediate = false) {
        // This is cleared before anything else, so the window no longer reports itself shown while
        // it fades out.
        showComplete = false;
        DispatchOnHideStart();

        if(immediate) {
            // An immediate hide skips the fade and destroys the window straight away.
            HideWindowComplete();
        }
        else {
            background.DOFade(0f, hideDuration).SetUpdate(true).SetEase(Ease.OutCubic);
            container.transform.DOScale(Vector3.one * minScale, hideDuration).SetUpdate(true).SetEase(Ease.OutCubic);
            container.DOFade(0f, hideDuration).SetUpdate(true).SetEase(Ease.OutCubic).OnComplete(HideWindowComplete);
        }
    }

    protected override void HideWindowComplete() {
        DispatchOnHideComplete();

        WindowsManager.DestroyWindow(this);
    }
}
