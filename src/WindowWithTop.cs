/*
 * A WideWindow with a top strip whose height follows the container and whose content slides
 * between y -60 and 0 on show and hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WindowWithTop : WideWindow {
  
  [Space]
  public RectTransform top;
  public RectTransform topContent;

  protected override void Awake() {
    base.Awake();
    top.SetHeight(containerHeight);
    topContent.localPosition = new Vector3(0, -60, 0);
  }

  protected override IEnumerator _ShowWindow(bool immediate = false) {
    // Runs the whole base show first, so the slide starts only after the two-frame wait.
    yield return base._ShowWindow(immediate);
    if(immediate) {
      top.SetHeight(initContainerHeight);
      topContent.localPosition = Vector3.zero;
    }
    else {
      topContent.DOLocalMoveY(0, 0.25f).SetUpdate(true).SetEase(Ease.OutQuad);
    }
  }

  protected override void ShowWindowUpdate() {
    base.ShowWindowUpdate();
    top.SetHeight(containerHeight);
  }

  protected override void HideWindow(bool immediate = false) {
    // Always animates the base hide even for an immediate request; immediate only skips the top
    // content slide.
    base.HideWindow(false);
    if(!immediate) {
      topContent.DOLocalMoveY(-60f, 0.25f).SetUpdate(true).SetEase(Ease.OutQuad);
    }
  }

}
