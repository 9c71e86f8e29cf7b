/*
 * Fades a full-screen overlay in and out around scene changes using DOTween tweens on unscaled
 * time. Show tints the fill with the skin background and raises alpha to 1 over 0.3 s. Hide first
 * darkens the image to black over 0.4 s, then lowers alpha to 0 over 0.4 s and deactivates both
 * parts. The shown flag makes repeated calls no-ops, and showTween holds the running tween so the
 * other call can kill it.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class ScenesFade: MonoBehaviour {

	public delegate void EventHandler();
	public event EventHandler OnShowStart;
	public event EventHandler OnShowComplete;
	public event EventHandler OnHideStart;
	public event EventHandler OnHideComplete;

	public CanvasGroup fill;
	public Image image;

	public bool shown { get; private set; }

	Tweener showTween;
	/// <summary>
	/// Both factors start at 1, so a first Show tweens from 1 to 1 and the overlay appears at once.
	/// </summary>
	float alphaFactor = 1;
	float colorFactor = 1;

	// MonoBehaviour's methods

	void Awake() {
		if (fill != null) fill.gameObject.SetActive(false);
		if (image != null) image.gameObject.SetActive(false);
	}

	// Public methods

	public void Show() {
		if (shown) return;

		shown = true;

		if (showTween != null) showTween.Kill();

		if (fill != null) {
			Image fillImage = fill.GetComponent<Image>();
			fillImage.color = Profile.currentSkin.backgroundColor;
			fill.gameObject.SetActive(true);
		}
		if (image != null) {
			image.gameObject.SetActive(true);
		}
		TweenUpdate();
		if (OnShowStart != null) OnShowStart.Invoke();
		showTween = DOTween.To(() => alphaFactor, x => alphaFactor = x, 1, 300 / 1000.0f).SetEase(Ease.OutCubic).SetUpdate(true).OnUpdate(TweenUpdate).OnComplete(ShowComplete);
	}

	void TweenUpdate() {
		if (fill != null) fill.alpha = alphaFactor;
		if (image != null) {
			Color c = image.color;
			c.a = alphaFactor;
			c.r = colorFactor;
			c.g = colorFactor;
			c.b = colorFactor;
			image.color = c;
		}
	}

	void ShowComplete() {
		ShowImageComplete();
	}

	void ShowImageComplete() {
		showTween = null;
		if (OnShowComplete != null) OnShowComplete.Invoke();
	}

	public void Hide() {
		if (!shown) return;

		shown = false;

		if (showTween != null) showTween.Kill();

		if (OnHideStart != null) OnHideStart.Invoke();
		// When the image is already black, the darkening stage is skipped and the alpha fade
		// starts straight away.
		if (colorFactor > 0) {
			showTween = DOTween.To(() => colorFactor, x => colorFactor = x, 0, 400 / 1000.0f).SetEase(Ease.InCubic).SetUpdate(true).OnUpdate(TweenUpdate).OnComplete(HideImageComplete);
		} else {
			HideImageComplete();
		}
	}

	void HideImageComplete() {
		showTween = DOTween.To(() => alphaFactor, x => alphaFactor = x, 0, 400 / 1000.0f).SetEase(Ease.InCubic).SetUpdate(true).OnUpdate(TweenUpdate).OnComplete(HideComplete);
	}

	void HideComplete() {
		showTween = null;
		if (fill != null) fill.gameObject.SetActive(false);
		if (image != null) image.gameObject.SetActive(false);
		if (OnHideComplete != null) OnHideComplete.Invoke();
	}
}
