/*
 * A Window that opens by growing its container from zero height to its natural height while fading
 * in a dimmed background, and closes by reversing both. Awake records the natural height rounded
 * up to an even number and collapses the container; the show coroutine waits two frames, rereads
 * the height from content when present, then either jumps or tweens. Each tween step goes through
 * ShowWindowUpdate, which subclasses extend, and hiding kills an unfinished show tween before
 * shrinking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class WideWindow : Window {

  public CanvasGroup background;
  public RectTransform shadows;
  public RectTransform container;
  public RectTransform content;
  public RectTransform contentBack;

  protected float initContainerHeight;
  protected float containerHeight;
  Tween showTween;

  protected override void Awake() {
    Image bg = background.GetComponent<Image>();
    Color color = bg.color;
    // Only a background that is visible at all gets alpha 0.8; a fully transparent one stays
    // transparent.
    if(color.a > 0) {
      color.a = 0.8f;
      bg.color = color;
    }
    background.gameObject.SetActive(false);
    background.alpha = 0;
    // Rounded up to an even value: a height of 301 becomes ceil(150.5) * 2 = 302.
    initContainerHeight = Mathf.Ceil(container.GetHeight() / 2) * 2;
    containerHeight = 0;
    container.SetHeight(containerHeight);
    if(shadows != null) {
      shadows.SetHeight(containerHeight);
    }
  }

  protected override void Start() {
    contentBack.SetHeight(((RectTransform)background.transform).GetHeight());
  }

  protected override void ShowWindow(bool immediate = false) {
    StartCoroutine(_ShowWindow(immediate));
  }

  protected virtual IEnumerator _ShowWindow(bool immediate = false) {
    yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();
    // A hide during the waits cancels the show.
    if(!shown) yield break;
    DispatchOnShowStart();
    background.gameObject.SetActive(true);
    if(content != null) {
      // Content height, measured after the waits, replaces the Awake value and is rounded to even
      // the same way.
      initContainerHeight = Mathf.Ceil(content.GetHeight() / 2) * 2;
    }
    if(immediate) {
      background.alpha = 1;
      container.SetHeight(initContainerHeight);
      if(shadows != null) {
        shadows.SetHeight(initContainerHeight);
      }
      ShowWindowComplete();
    }
    else {
      background.DOFade(1, 0.25f).SetUpdate(true).SetEase(Ease.OutQuad);
      // Tweens the stored height field on unscaled time; ShowWindowUpdate copies it to the
      // container and shadows at each step.
      showTween = DOTween.To(() => { return containerHeight; }, x => containerHeight = x, initContainerHeight, 0.25f).SetUpdate(true).SetEase(Ease.OutQuad).OnUpdate(ShowWindowUpdate).OnComplete(ShowWindowComplete);
    }
  }
 
  protected virtual void ShowWindowUpdate() {
    container.SetHeight(containerHeight);
    if(shadows != null) {
      shadows.SetHeight(containerHeight);
    }
  }

  protected override void ShowWindowComplete() {
    showComplete = true;
    DispatchOnShowComplete();
  }

  protected override void HideWindow(bool immediate = false) {
    showComplete = false;
    DispatchOnHideStart();
    // Kills a show still running so the hide tween alone drives containerHeight, shrinking from
    // wherever the show stopped.
    if(showTween != null) {
      showTween.Kill();
    }
    if(immediate) {
      HideWindowComplete();
    }
    else {
      background.DOFade(0, 0.25f).SetUpdate(true).SetEase(Ease.OutQuad);
      DOTween.To(() => { return containerHeight; }, x => containerHeight = x, 0f, 0.25f).SetUpdate(true).SetEase(Ease.OutQuad).OnUpdate(ShowWindowUpdate).OnComplete(HideWindowComplete);
    }
  }

  protected override void HideWindowComplete() {
    DispatchOnHideComplete();
    WindowsManager.DestroyWindow(this);
  }

}
