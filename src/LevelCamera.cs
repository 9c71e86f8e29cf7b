/*
 * Sets the orthographic camera's size for a view 9.6 units wide, never below 9.6, and applies the
 * skin's background color. The same calculation runs again whenever the banner shows or hides.
 */
using UnityEngine;

public class LevelCamera : MonoBehaviour
{
    private void Start()
    {
        AdsManager.OnBannerShow += OnBannerShow;
        AdsManager.OnBannerHide += OnBannerHide;
        Adjust();
    }

    private void OnDestroy()
    {
        AdsManager.OnBannerShow -= OnBannerShow;
        AdsManager.OnBannerHide -= OnBannerHide;        
    }

    private void OnBannerShow()
    {
        Adjust();
    }

    private void OnBannerHide()
    {
        Adjust();
    }

    private void Adjust()
    {
        float sWidth = 9.6f;
        float bpRatio = 16f / 9f;
        float screenRatio = (float)Screen.height / (float)Screen.width;
        float pHeight = screenRatio * sWidth / bpRatio;
        if(pHeight < sWidth)
        {
            pHeight = sWidth;
        }
        // GetComponent is called on every Adjust, so this object must carry a Camera.
        GetComponent<Camera>().orthographicSize = pHeight;
        GetComponent<Camera>().backgroundColor = Profile.currentSkin.backgroundColor;
    }
}
