/*
 * Slides a message panel between y -600 and y 0 over 0.3s, keeps track of whether it is shown, and
 * raises OnHideComplete after it has slid out.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TutorialMessage : MonoBehaviour
{
    [Space]
    public Text message;

    public Action OnHideComplete;

    [HideInInspector]
    public bool shown;

    private void Start()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, -600f, 0f);
    }

    public void Show()
    {
        shown = true;
        transform.DOLocalMoveY(0f, 0.3f).SetEase(Ease.OutCubic).SetUpdate(true);
    }

    public void Hide()
    {
        transform.DOLocalMoveY(-600f, 0.3f).SetEase(Ease.InCubic).SetUpdate(true).OnComplete(delegate() {
            // shown becomes false only when the hide tween finishes, so it still reads true during
            // the slide-out.
            shown = false;
            if(OnHideComplete != null)
            {
                OnHideComplete();
            }
        });
    }
}
