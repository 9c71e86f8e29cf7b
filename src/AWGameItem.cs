/*
 * Shows one game entry. On Start it loads the entry's image and icon in two parallel coroutines,
 * fills the title and description, and subscribes to language changes. If gameDescription is still
 * null at Start, nothing loads and nothing subscribes. It must therefore be assigned before the
 * first frame. A click plays a tap sound and opens the entry's link.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AWGameItem : MonoBehaviour {
  public LoadingIndicator imageLoadingIndicator;
  public LoadingIndicator iconLoadingIndicator;
  [Space]
  public Image image;
  public Image icon;
  [Space]
  public Text title;
  public Text description;
  [HideInInspector]
  public BrilaTor.GameDescription gameDescription;

  void Start() {
    if (gameDescription == null) return;
    StartCoroutine(LoadImage());
    StartCoroutine(LoadIcon());
    OnLanguageChange();
    Localizing.OnLanguageChange += OnLanguageChange;
  }

  void OnDestroy() {
    // Removes the handler from the static event so it stops calling a destroyed item. Removing a
    // handler that was never added does nothing, so this is harmless when Start returned early.
    Localizing.OnLanguageChange -= OnLanguageChange;
  }

  void OnLanguageChange() {
    title.text = gameDescription.title;
    description.text = gameDescription.description;
  }

  private IEnumerator LoadImage() {
    WWW www = new WWW(gameDescription.image.url);
    while (!www.isDone) {
      // Each frame the download's progress, from 0 to 1, is pushed to this indicator.
      imageLoadingIndicator.progress = www.progress;
      yield return null;
    }
    if (www.error == null) {
      // The size given here is only a starting size, since LoadImage resizes the texture to the
      // decoded image. That is why the sprite rect reads texture.width and height afterwards.
      Texture2D texture = new Texture2D(gameDescription.image.width, gameDescription.image.height);
      texture.filterMode = FilterMode.Point;
      // On a download error or undecodable bytes, the indicator stays visible and the image keeps
      // its earlier color and sprite.
      if (texture.LoadImage(www.bytes)) {
        imageLoadingIndicator.gameObject.SetActive(false);
        image.color = Color.white;
        image.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.one * 0.5f);
      }
    }
    www.Dispose();
  }

  private IEnumerator LoadIcon() {
    WWW www = new WWW(gameDescription.icon.url);
    while (!www.isDone) {
      iconLoadingIndicator.progress = www.progress;
      yield return null;
    }
    if (www.error == null) {
      Texture2D texture = new Texture2D(gameDescription.icon.width, gameDescription.icon.height);
      texture.filterMode = FilterMode.Point;
      if (texture.LoadImage(www.bytes)) {
        iconLoadingIndicator.gameObject.SetActive(false);
        icon.color = Color.white;
        icon.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.one * 0.5f);
      }
    }
    www.Dispose();
  }

  public void OnButtonClick() {
    SoundManager.PlaySoundFX("tap");
    Application.OpenURL(gameDescription.link);
  }
}
