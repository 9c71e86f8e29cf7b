/*
 * Shows a hand-pointing animation at a local position, either on request or after a realtime delay
 * started by ShowContinue, which HideContinue cancels.
 */
using UnityEngine;
using System.Collections;

public class HandPointer : MonoBehaviour
{
    public GameObject animation;

    private void Start()
    {
        animation.SetActive(false);
    }

    public void ShowContinue()
    {
        StartCoroutine(_ShowContinue());
    }

    public IEnumerator _ShowContinue()
    {
        // The realtime wait ignores Time.timeScale; Blitz mode waits 8 seconds and every other
        // mode waits 5.
        yield return new WaitForSecondsRealtime(Profile.gameMode == GameMode.Blitz ? 8f : 5f);
        Show(new Vector3(3.1f, -5.4f, 0f));
    }

    public void HideContinue()
    {
        // Stops every coroutine on this object, including a pending _ShowContinue, so the pointer
        // cannot reappear later.
        StopAllCoroutines();
        animation.SetActive(false);
    }

    public void Show(Vector3 pos)
    {
        transform.localPosition = pos;
        animation.SetActive(true);
    }

    public void Hide()
    {
        animation.SetActive(false);
    }
}
