/*
 * Animates a number from its start point to a destination in two half-second stages, then notifies
 * a listener and destroys itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BlitzTimeEffect : MonoBehaviour
{
    public System.Action<BlitzTimeEffect> OnComplete;
    public Text label;
    [HideInInspector]
    public int value;

    Vector3 destPosition;

    void Start()
    {
        
    }

    public void Show(int val, Vector3 destPos)
    {
        value = val;
        destPosition = destPos;    
        label.text = value.ToString();

        // The first stage goes halfway toward the destination, rising one extra unit and growing
        // to 1.5 scale; ShowNext then lands on the destination while shrinking to 0.5.
        transform.DOMoveX(Mathf.Lerp(transform.position.x, destPosition.x, 0.5f), 0.5f).SetEase(Ease.InQuad).SetUpdate(true);
        transform.DOMoveY(Mathf.Lerp(transform.position.y, destPosition.y, 0.5f) + 1f, 0.5f).SetEase(Ease.Linear).SetUpdate(true);        
        transform.DOScale(1.5f, 0.5f).SetEase(Ease.InQuad).SetUpdate(true).OnComplete(ShowNext);
    }

    private void ShowNext()
    {
        transform.DOMoveX(destPosition.x, 0.5f).SetEase(Ease.OutQuad).SetUpdate(true);
        transform.DOMoveY(destPosition.y, 0.5f).SetEase(Ease.Linear).SetUpdate(true);
        transform.DOScale(0.5f, 0.5f).SetEase(Ease.OutQuad).SetUpdate(true).OnComplete(ShowComplete);
    }

    private void ShowComplete()
    {
        if (OnComplete != null)
        {
            // Raised before Destroy, so the listener can still read value.
            OnComplete(this);
        }
        Destroy(gameObject);
    }
}
