/*
 * Shows one theme as a list entry: on Start it takes the theme's first level and shows its preview
 * image. The image comes from local resources, or from an asset bundle that is loaded first if
 * needed while a loading indicator is shown. It also shows the level count and keeps the title in
 * step with language changes. A click passes the item itself to OnSelect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ThemeItem : MonoBehaviour
{
	public Action<ThemeItem> OnSelect;
	[HideInInspector] public int index = -1;

	public Text title;
	public Text count;

	public Image spriteImage;
	public Image colorImage;

	[HideInInspector] public ThemeProfile theme;
	private LevelProfile level;
	
	public GameObject loadingIndicator;

	private void Start()
	{
		// The default index of -1 means no theme was assigned, so nothing is set up and no
		// language handler is registered.
		if (index < 0)
		{
			return;
		}

		// theme.levels needs at least one entry.
		level = theme.levels[0];

		if (level.source == LevelSource.Local)
		{
			Profile.levelsList.LoadLevelInfo(level.id);

			loadingIndicator.SetActive(false);
			UpdateImage();
		}
		else
		{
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
				Profile.levelsList.LoadLevelBundle(
					level.id, 
					(DailyLevelsResult successResult) =>
					{
						loadingIndicator.SetActive(false);
						UpdateImage(true);
					},
					(DailyLevelsResult errorResult) =>
					{
						loadingIndicator.SetActive(false);
					});
			}
		}

		count.text = theme.levels.Count.ToString();

		Localizing.OnLanguageChange += OnLanguageChange;
		OnLanguageChange();
	}

	private void OnDestroy()
	{
		// Matches the subscription in Start, so the static event drops this item once it is
		// destroyed.
		Localizing.OnLanguageChange -= OnLanguageChange;
	}

    void OnLanguageChange()
	{
		title.text = theme.info.title;
	}
	

	private void UpdateImage(bool fromBundle = false)
	{
		// Reads the second entry, so images needs at least two items.
		var itemImageInfo = level.info.images[1];
		
		if (itemImageInfo.kind == ImageInfo.Kind.Color)
		{
			spriteImage.gameObject.SetActive(false);
			colorImage.gameObject.SetActive(true);

			colorImage.color = itemImageInfo.color;
			// With scale 2 the result is 0.6 × 2 = 1.2.
			colorImage.transform.localScale = Vector3.one * 0.6f * itemImageInfo.scale;
		}
		else
		{
			spriteImage.gameObject.SetActive(true);
			colorImage.gameObject.SetActive(false);

			Sprite sprite = null;
			if (fromBundle)
			{
				sprite = level.assetBundle.LoadAsset<Sprite>(itemImageInfo.path);
			}
			else
			{
				sprite = Resources.Load<Sprite>("Levels/Images/" + itemImageInfo.path);
			}
			
			spriteImage.sprite = sprite;
			
			if (itemImageInfo.colorize == true)
			{
				spriteImage.color = spriteImage.color;
			}
			else
			{
				spriteImage.color = Profile.currentSkin.listImagesColor;
			}
			
			// The native size is applied before scaling, so the scale multiplies the sprite's own
			// pixel size.
			spriteImage.SetNativeSize();
			spriteImage.transform.localScale = Vector3.one * 0.6f * itemImageInfo.scale;
		}
	}

	public void OnButtonClick()
	{
		if (OnSelect != null)
		{
			OnSelect(this);
		}
	}
}
