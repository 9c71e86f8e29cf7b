/*
 * Places the level background. The bottom piece is pushed to the view's lower edge and lifted for
 * a banner ad, Blitz mode and the safe area, and it is recomputed whenever the banner shows or
 * hides. Each LateUpdate slides the layers in according to the level's show factor and adds a
 * parallax offset.
 */
using UnityEngine;

public class LevelBackground : MonoBehaviour
{
    public Transform bottom;
    public Transform[] layers;

    private RectTransform safeAreaRectTransform;

    private void Start()
    {
        var safeArea = FindObjectOfType<SafeArea>();
        if(safeArea != null)
        {
            safeAreaRectTransform = safeArea.transform as RectTransform;
        }
        // These static events are unsubscribed in OnDestroy; otherwise they would still call into
        // this object after it is destroyed.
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
        // This is the same size LevelCamera gives the orthographic camera, and it is never below
        // 9.6. For example, a 1080x2340 screen gives a ratio of 2.1667, and 2.1667*9.6/1.7778 ≈
        // 11.7.
        float pHeight = screenRatio * sWidth / bpRatio;
        if(pHeight < sWidth)
        {
            pHeight = sWidth;
        }
        // This simplifies to -pHeight, the bottom edge of the view; for the screen above, it is
        // -11.7.
        float correction = -2f * sWidth * (pHeight / sWidth) / 2f;
        if(AdsManager.isBannerShown)
        {
            // The banner height is divided by 100 before it is added in world units.
            correction += (AdsManager.bannerHeight / 100f);
        }
        if(Profile.gameMode == GameMode.Blitz)
        {
            correction += 0.7f;
        }
        if(safeAreaRectTransform != null)
        {
            // anchorMin.y is the safe area's bottom inset as a fraction of the screen height, and
            // multiplying it by the full view height (2*pHeight) converts it to units.
            correction += safeAreaRectTransform.anchorMin.y * pHeight * 2f;
        }
        bottom.localPosition = new Vector3(0f, correction, 0f);
    }

    private void LateUpdate()
    {
        for (int i = 0; i < layers.Length; i++)
        {
            // At showFactor 0, layer i sits at -6-3i-0.2 (layer 1 at -9.2); at 1, every layer
            // reaches -0.2, and offsetNormal adds a shift of 0.1*i.
            layers[i].localPosition = new Vector3(0f, (-6f + (-3f * i)) * (1f - Level.instance.showFactor) - 0.2f, 0f) + Level.instance.offsetNormal * 0.1f * i;
        }
    }
}
