/*
 * Shows and hides a window with a mask reveal: the background fades while a masked panel scales
 * between minScale and maxScale, using DOTween tweens that run in unscaled time. The masked panel
 * is active only during the animations. Hiding always ends by destroying the window through
 * WindowsManager. DisableMask and EnableMask swap child materials and find each other's materials
 * by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class MaskedWindow : Window {
    public CanvasGroup background;
    public Transform mask;

    protected float showDuration = 0.3f;
    protected float hideDuration = 0.3f;

    protected float minScale = 2f;
    protected float maxScale = 50f;

    /// <summary>
    /// Starts hidden, with the background off and transparent and the mask on at minScale, ready
    /// for the first show.
    /// </summary>
    protected override void Awake() {
        background.gameObject.SetActive(false);
        background.alpha = 0f;

        mask.gameObject.SetActive(true);
        mask.localScale = Vector3.one * minScale;
    }

    protected override void ShowWindow(bool immediate = false) {
        DispatchOnShowStart();

        //Alpha for white panels
        Image img = background.GetComponent<Image>();
        Color c = Color.white;
        c.a = img.color.a;
        img.color = c;

        background.gameObject.SetActive(true);
        // An immediate show skips the tweens and leaves the mask at minScale, which is harmless
        // because ShowWindowComplete turns the mask off.
        if(immediate) {
            background.alpha = 1f;
            ShowWindowComplete();
        } else {
            // SetUpdate(true) lets both tweens run while Time.timeScale is 0. Only the mask tween
            // triggers completion, because both tweens use showDuration.
            background.DOFade(1f, showDuration).SetEase(Ease.OutQuad).SetUpdate(true);
            mask.DOScale(Vector3.one * maxScale, showDuration).SetEase(Ease.Linear).SetUpdate(true).OnComplete(ShowWindowComplete);
        }
    }

    protected override void ShowWindowComplete() {
        showComplete = true;
        mask.gameObject.SetActive(false);           //turn off masked panel for optimization purpose

        DispatchOnShowComplete();
    }

    protected override void HideWindow(bool immediate = false) {
        // showComplete is cleared before hiding starts.
        showComplete = false;
        DispatchOnHideStart();

        if (immediate) {
            HideWindowComplete();
        } else {
            mask.gameObject.SetActive(true);        //turn on masked panel for hiding animation
            background.DOFade(0f, hideDuration).SetEase(Ease.InQuad).SetUpdate(true);
            mask.DOScale(Vector3.one * minScale, hideDuration).SetEase(Ease.OutQuad).SetUpdate(true).OnComplete(HideWindowComplete);
        }
    }

    protected override void HideWindowComplete() {
        DispatchOnHideComplete();

        WindowsManager.DestroyWindow(this);
    }

    #region Mask methods
    /// <summary>
    /// Replaces materials named UIMasked or UIMaskedText with new UI/Default materials named
    /// DisableMask, the name that EnableMask searches for.
    /// </summary>
    public void DisableMask() {
        Shader regularShader = Shader.Find("UI/Default");

        Image[] images = GetComponentsInChildren<Image>();
        for (int i = 0; i < images.Length; i++) {
            if (images[i].material.name == "UIMasked") {
                Material mat = new Material(regularShader);
                mat.name = "DisableMask";
                images[i].material = mat;
            }
        }

        Text[] texts = GetComponentsInChildren<Text>();
        for (int i = 0; i < texts.Length; i++) {
            if (texts[i].material.name == "UIMaskedText") {
                Material mat = new Material(regularShader);
                mat.name = "DisableMask";
                texts[i].material = mat;
            }
        }
    }

    /// <summary>
    /// Reverses DisableMask: DisableMask materials on images get the masked shader and those on
    /// texts get the masked text shader, and each takes back its earlier name.
    /// </summary>
    public void EnableMask() {
        Shader regularShader = Shader.Find("Custom/UI Masked");

        Image[] images = GetComponentsInChildren<Image>();
        for (int i = 0; i < images.Length; i++) {
            if (images[i].material.name == "DisableMask") {
                Material mat = new Material(regularShader);
                mat.name = "UIMasked";
                images[i].material = mat;
            }
        }


        regularShader = Shader.Find("Custom/UI Masked Text");
        Text[] texts = GetComponentsInChildren<Text>();
        for (int i = 0; i < texts.Length; i++) {
            if (texts[i].material.name == "DisableMask") {
                Material mat = new Material(regularShader);
                mat.name = "UIMaskedText";
                texts[i].material = mat;
            }
        }
    }
    #endregion
}
