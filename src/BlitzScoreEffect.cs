/*
 * Shows a number that grows and fades over half a second, then destroys its own object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BlitzScoreEffect : MonoBehaviour
{
    public Text label;
    public CanvasGroup canvasGroup;

    void Start()
    {
        
    }

    public void Show(int val)
    {
        label.text = val.ToString();

        canvasGroup.DOFade(0f, 0.5f).SetEase(Ease.OutQuad).SetUpdate(true);
        // SetUpdate(true) keeps the animation running while Time.timeScale is 0.
        transform.DOScale(2.5f, 0.5f).SetEase(Ease.OutQuad).SetUpdate(true).OnComplete(ShowComplete);
    }

    void ShowComplete()
    {
        Destroy(gameObject);
    }
}
