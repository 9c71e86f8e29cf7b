/*
 * Drives one image piece on the level. Start applies the scale, flip and skin colors from its
 * ImageInfo. SetPosition moves or tweens the image to a slot, and SetSelected animates a selection
 * ring in or out. Taps that are not over UI raise OnSelect, and OnMoveComplete fires when an
 * animated move ends. All tweens use SetUpdate(true), so they ignore Time.timeScale. index and
 * info must be set before Start runs.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class LevelImage : MonoBehaviour
{
    /// <summary>
    /// Handlers receive the tapped image itself.
    /// </summary>
    public Action<LevelImage> OnSelect;
    public Action<LevelImage> OnMoveComplete;

    public CircleCollider2D circleCollider;
    public SpriteRenderer selectionRenderer;
    public SpriteRenderer spriteRenderer;
    public ParticleSystem particles;

    [HideInInspector]
    public int index = -1;
    [HideInInspector]
    public int positionIndex = -1;
    [HideInInspector]
    public ImageInfo info;

    /// <summary>
    /// The last value passed to SetSelected. Start sets it to true so that its own
    /// SetSelected(false) call takes the deselect branch and applies the base color.
    /// </summary>
    private bool currentState;
    private bool currentParticlesState;
    /// <summary>
    /// The skin's images color blended halfway toward white, used for selected images that are not
    /// colorized.
    /// </summary>
    private Color selectedColor;

    /// <summary>
    /// Kept so that a later selection change can kill a running tween before it starts a new one.
    /// </summary>
    private Tween selectionScaleTween;
    private Tween selectionAlphaTween;

    private Vector3 finishScale;

    protected virtual void Start()
    {
        if (index == -1)
        {
            return;
        }
        //get data from image info
        spriteRenderer.transform.localScale = Vector3.one * info.scale;
        finishScale = Vector3.one * info.finishScale;
        if (info.flip == ImageInfo.Flip.Horizontal)
        {
            // A horizontal flip negates x on both scales, so a scale of 2 becomes (-2, 2, 2); a
            // vertical flip negates y instead.
            spriteRenderer.transform.localScale = new Vector3(-1f, 1f, 1f) * info.scale;
            finishScale = new Vector3(-1f, 1f, 1f) * info.finishScale;
        }
        else if (info.flip == ImageInfo.Flip.Vertical)
        {
            spriteRenderer.transform.localScale = new Vector3(1f, -1f, 1f) * info.scale;
            finishScale = new Vector3(1f, -1f, 1f) * info.finishScale;
        }

        selectionRenderer.color = Profile.currentSkin.selectionColor;
        selectionRenderer.gameObject.SetActive(false);
        selectedColor = Color.Lerp(Profile.currentSkin.imagesColor, Color.white, 0.5f);
        currentState = true;
        SetSelected(false);
    }

    private void OnDestroy()
    {
        if(selectionScaleTween != null)
        {
            selectionScaleTween.Kill();
        }
        if(selectionAlphaTween != null)
        {
            selectionAlphaTween.Kill();
        }
    }

    public void SetPosition(int posIndex, Vector3 pos, bool animated, bool isFinish = false)
    {
        positionIndex = posIndex;
        // Each call picks a random angle between minAngle and maxAngle. The finish layout uses the
        // midpoint instead, so -10 and 30 give 10.
        Vector3 angle = new Vector3(0f, 0f, UnityEngine.Random.Range(info.minAngle, info.maxAngle));
        if (isFinish)
        {
            angle = new Vector3(0f, 0f, Mathf.Lerp(info.minAngle, info.maxAngle, 0.5f));
        }
        if (animated)
        {
            // Only the move tween reports completion; the rotation and scale tweens share its 0.5s
            // duration and ease.
            transform.DOLocalMove(pos, 0.5f).SetEase(Ease.InOutQuad).SetUpdate(true).OnComplete(OnMoveTweenComplete);
            transform.DOLocalRotate(angle, 0.5f).SetEase(Ease.InOutQuad).SetUpdate(true);
            if(isFinish)
            {
                spriteRenderer.transform.DOScale(finishScale, 0.5f).SetEase(Ease.InOutQuad).SetUpdate(true);
            }
        }
        else
        {
            // Non-animated moves never raise OnMoveComplete.
            transform.localPosition = pos;
            transform.localEulerAngles = angle;

            if (isFinish)
            {
                spriteRenderer.transform.localScale = finishScale;
            }
        }
    }

    private void OnMoveTweenComplete()
    {
        if (OnMoveComplete != null)
        {
            OnMoveComplete(this);
        }
    }

    public void SetSelected(bool selected)
    {
        // The checks against currentState make a repeated call with the same value change nothing
        // except currentState.
        if (selected && !currentState)
        {
            if (info.colorize)
            {
                spriteRenderer.color = info.color;
            }
            else
            {
                spriteRenderer.color = selectedColor;
            }
            if (selectionScaleTween != null)
            {
                selectionScaleTween.Kill();
            }
            selectionRenderer.gameObject.SetActive(true);
            // The ring grows from zero scale and fades in from zero alpha over 0.15s. Any running
            // ring tweens are killed first so they do not compete with the new ones.
            selectionRenderer.transform.localScale = Vector3.zero;
            selectionScaleTween = selectionRenderer.transform.DOScale(1f, 0.15f).SetEase(Ease.OutQuad).SetUpdate(true);
            if (selectionAlphaTween != null)
            {
                selectionAlphaTween.Kill();
            }
            Color color = selectionRenderer.color;
            color.a = 0f;
            selectionRenderer.color = color;
            selectionAlphaTween = selectionRenderer.DOFade(1f, 0.15f).SetEase(Ease.OutQuad).SetUpdate(true);
        }
        else if (!selected && currentState)
        {
            if (info.colorize)
            {
                spriteRenderer.color = info.color;
            }
            else
            {
                spriteRenderer.color = Profile.currentSkin.imagesColor;
            }
            if (selectionScaleTween != null)
            {
                selectionScaleTween.Kill();
            }
            // Deselection expands the ring to scale 2 while it fades out over 0.3s, and the ring
            // object is deactivated only when the fade finishes.
            selectionScaleTween = selectionRenderer.transform.DOScale(2f, 0.3f).SetEase(Ease.OutQuad).SetUpdate(true);
            if (selectionAlphaTween != null)
            {
                selectionAlphaTween.Kill();
            }
            selectionAlphaTween = selectionRenderer.DOFade(0f, 0.3f).SetEase(Ease.OutQuad).SetUpdate(true).OnComplete(delegate ()
            {
                selectionRenderer.gameObject.SetActive(false);
            });
        }
        currentState = selected;
    }

    public void ShowParticles(bool show)
    {
        // Play and Stop are called only when the state changes.
        if (show && !currentParticlesState)
        {
            particles.Play();
        }
        else if (!show && currentParticlesState)
        {
            particles.Stop();
        }
        currentParticlesState = show;
    }

    private void OnMouseDown()
    {
        // Taps that land on UI elements are ignored, so buttons over the level do not select
        // images.
        if (TouchManager.IsPointerOverUIObject())
        {
            return;
        }
        if (OnSelect != null)
        {
            OnSelect(this);
        }
    }
}
