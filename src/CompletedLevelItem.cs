/*
 * Shows one completed level as a list cell. Start first tints the fill with the level's theme
 * color. It then shows the level's second image, taken from Resources for local levels or from the
 * level's asset bundle otherwise. If that bundle is not present yet, it loads it first while a
 * loading indicator is visible. UpdateImage chooses between a plain colored image and a sprite
 * according to the image kind. The title shows the level's position within its episode, counted
 * from one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class CompletedLevelItem : LevelItem
{
    public Image spriteImage;
    public Image colorImage;
    public GameObject loadingIndicator;
    [Space]
    public Image fill;

    [Space]
    public bool imageColorFromSkin = true;

    protected override void Start()
    {
        base.Start();
        // A negative index means the item has no assigned level (LevelItem starts it at -1), so no
        // level data is read and the title is left as is.
        if(index < 0)
        {
            return;
        }
        // Runs as a coroutine that waits for the end of the current frame before it reads the
        // theme and sets the fill color.
        StartCoroutine(ColorizeFill());
        if (level.source == LevelSource.Local)
        {
            Profile.levelsList.LoadLevelInfo(level.id);
            loadingIndicator.SetActive(false);
            UpdateImage();
        }
        else
        {
            // Both image objects stay hidden until UpdateImage turns one of them on, so nothing is
            // shown while the bundle is absent or loading.
            spriteImage.gameObject.SetActive(false);
            colorImage.gameObject.SetActive(false);
            if (level.assetBundle != null)
            {
                loadingIndicator.SetActive(false);
                UpdateImage(true);
            }
            else
            {
                loadingIndicator.SetActive(true);
                // UpdateImage(true) reads level.assetBundle, so this success callback relies on
                // the bundle being set by the time it runs.
                Profile.levelsList.LoadLevelBundle(level.id, delegate (DailyLevelsResult successResult) {
                    loadingIndicator.SetActive(false);
                    UpdateImage(true);
                }, delegate (DailyLevelsResult errorResult)
                {

                });
            }            
        }
        // One is added to the episode index, so an index of 0 is shown as "1".
        title.text = (Info.GetLevelIndexInEpisode(level.id) + 1).ToString();
    }

    private IEnumerator ColorizeFill()
    {
        yield return new WaitForEndOfFrame();
        LevelIdInfo levelIdInfo = Info.GetLevel(level.id);
        ThemeInfo theme = Info.GetTheme(levelIdInfo.theme);
        fill.color = theme.color;
    }

    private void UpdateImage(bool fromBundle = false)
    {
        // Always uses the entry at index 1 of the level's images, so images must hold at least two
        // entries.
        ImageInfo image = level.info.images[1];
        if (image.kind == ImageInfo.Kind.Color)
        {
            spriteImage.gameObject.SetActive(false);
            colorImage.gameObject.SetActive(true);
            colorImage.color = image.color;
            // Both branches scale the image to 0.6 times its own scale; for example, a scale of
            // 1.5 gives 0.9.
            colorImage.transform.localScale = Vector3.one * 0.6f * image.scale;
        }
        else
        {
            spriteImage.gameObject.SetActive(true);
            colorImage.gameObject.SetActive(false);
            Sprite sprite = null;
            if (fromBundle)
            {
                sprite = level.assetBundle.LoadAsset<Sprite>(image.path);
            }
            else
            {
                // Local sprites are looked up by path under the Levels/Images Resources folder.
                sprite = Resources.Load<Sprite>("Levels/Images/" + image.path);
            }
            spriteImage.sprite = sprite;
            // Non-colorized sprites take the skin's list color only when imageColorFromSkin is
            // set; otherwise the Image keeps its current color.
            if (!image.colorize && imageColorFromSkin)
            {
                spriteImage.color = Profile.currentSkin.listImagesColor;
            }
            // SetNativeSize sizes the rect to the sprite, and the scale on the next line then
            // multiplies that size.
            spriteImage.SetNativeSize();
            spriteImage.transform.localScale = Vector3.one * 0.6f * image.scale;
        }
    }
}
