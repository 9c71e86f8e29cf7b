/*
 * Fades a prompt in after a 3-second delay, then pulses it repeatedly between 25% and full
 * opacity, one second each way, regardless of time scale.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class TouchMessage : MonoBehaviour
{
    public CanvasGroup content;
    public Text label;

    private void Start()
    {
        content.alpha = 0f;
    }

    public void Show()
    {
        content.DOFade(1f, 2f).SetDelay(3f).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(OnShowComplete);
    }

    public void ShowAgain()
    {
        content.DOFade(1f, 1f).SetEase(Ease.OutQuad).SetUpdate(true).OnComplete(OnShowComplete);
    }

    private void OnShowComplete()
    {
        // OnShowComplete and ShowAgain start each other, which keeps the pulse going.
        content.DOFade(0.25f, 1f).SetEase(Ease.InQuad).SetUpdate(true).OnComplete(ShowAgain);
    }
}
