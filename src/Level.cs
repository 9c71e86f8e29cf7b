/*
 * Runs one puzzle screen: 5, 6 or 7 images are shuffled onto fixed slots, and the player must tap
 * them in index order, either upward from index 0 or downward from the last index. Each tap goes
 * through OnImageSelect and then CheckImages. A wrong order resets the selection and reshuffles
 * the images. A full chain completes the level, and a later tap on the touch mask moves to the
 * next level for the current game mode. Hints store hintStep and isHintReverse, which
 * UpdateSelectedImages uses after every reset to preselect the start of the chain. Game time is
 * paused while the intro plays and while dialogs are open, and the tweens run unscaled so they
 * still animate during the pause.
 */
using DG.Tweening;
using Fabric.Answers;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Level : MonoBehaviour
{
	/// <summary>
	/// Raised after every accepted tap and after every rebuild in UpdateSelectedImages. On a wrong
	/// tap it is raised twice: once inside the reset and once in OnImageSelect.
	/// </summary>
	public static Action		OnSelectionChanged;
	/// <summary>
	/// Only the last-created image forwards its OnMoveComplete, so this event follows that one
	/// image rather than firing once per image.
	/// </summary>
	public static Action		OnImagesMoveComplete;

	public static Level			instance;

	public CanvasGroup			buttonsCanvasGroup;
	public CanvasGroup			hintButton;
	public Text					title;
	public Text					hintStepLabel;
	public CanvasGroup			titleCanvasGroup;
	public GameObject			touchMask;
	public TouchMessage			touchMessage;
	public HandPointer			handPointer;

	[Space]
	public GameObject			sourceSpriteImage;
	public GameObject			sourceColorImage;
	public GameObject			sourceLine;

	[Space]
	public BlitzControl			blitzControl;

	[Space]
	public RectTransform		safeAreaRectTransform;

	[Space]
	public RecordMessages		recordMessages;

	[HideInInspector]
	public List<LevelImage>		images;
	[HideInInspector]
	public List<LevelImage>		selectedImages;
	[HideInInspector]
	public List<ConnectionLine>	lines;

	[HideInInspector]
	public Vector3[]			imagePositions;

	[HideInInspector]
	public bool					completed;

	[HideInInspector]
	public Vector3				offsetNormal = Vector3.zero;

	[HideInInspector]
	public float				showFactor;
	Tweener						showTween;

	Tweener						offsetTween;

	/// <summary>
	/// Counts the images the hint preselects from the chain start. At -1 no hint has been taken; at
	/// 0 the hint only reveals the title.
	/// </summary>
	int							hintStep = -1;
	/// <summary>
	/// When set, the hint preselection counts backward from the last image.
	/// </summary>
	bool						isHintReverse;

	/// <summary>
	/// Counts wrong resets since the last hint prompt; it is zeroed when the threshold is hit and
	/// whenever the hint dialog opens.
	/// </summary>
	int							resetsCountToHint;
	/// <summary>
	/// Cleared when the player declines the hint prompt, which stops the prompt for the rest of
	/// this level.
	/// </summary>
	bool						canShowHintConfirm = true;

	float						startTime;
	int							resetsCount;

	float						bannerOffset;

	/// <summary>
	/// Makes OnTouchMaskClick act only once, so the next level is not requested twice.
	/// </summary>
	bool						touchMaskClicked;

	WaitingWindow				waitingWindow;

	/// <summary>
	/// Time stays paused until Show finishes. Time.time is scaled time, so paused periods do not
	/// count toward the duration logged at the end.
	/// </summary>
	void Awake()
	{
		instance = this;

		startTime = Time.time;
		Time.timeScale = 0;
	}

	void Start()
	{
		touchMask.SetActive(false);

		GameObject background = Instantiate(Resources.Load<GameObject>("Backgrounds/" + Profile.currentSkin.background));
		background.name = Profile.currentSkin.background;

		// The first Blitz level of a run is drawn here while blitzLevelsCount is 0; PlayNextLevel
		// draws the later ones.
		if (Profile.gameMode == GameMode.Blitz && Profile.blitzLevelsCount == 0)
		{
			Profile.currentLevel = GetNextBlitzLevel();
		}

		// Slot layouts exist only for 5, 6 and 7 images; any other count leaves imagePositions
		// null.
		if (Profile.currentLevel.info.images.Length == 5)
		{
			imagePositions = new Vector3[]
			{
				new Vector3(0, 3.29f),
				new Vector3(2.7f, 0.53f),
				new Vector3(1.93f, -3.25f),
				new Vector3(-1.93f, -3.25f),
				new Vector3(-2.7f, 0.53f)
			};
		}
		else if (Profile.currentLevel.info.images.Length == 6)
		{
			imagePositions = new Vector3[]
			{
				new Vector3(0, 4.69f),
				new Vector3(2.7f, 1.93f),
				new Vector3(2.7f, -1.93f),
				new Vector3(0, -4.69f),
				new Vector3(-2.7f, -1.93f),
				new Vector3(-2.7f, 1.93f)
			};
		}
		else if (Profile.currentLevel.info.images.Length == 7)
		{
			imagePositions = new Vector3[]
			{
				new Vector3(0f, 5.34f),
				new Vector3(2.42f, 2.33f),
				new Vector3(2.7f, -1.52f),
				new Vector3(1.93f, -5.3f),
				new Vector3(-1.93f, -5.3f),
				new Vector3(-2.7f, -1.52f),
				new Vector3(-2.42f, 2.33f)
			};
		}

		// The source templates stay hidden; AddImage and AddLine activate each clone.
		sourceSpriteImage.SetActive(false);
		sourceColorImage.SetActive(false);
		images = new List<LevelImage>();
		for (int i = 0; i < Profile.currentLevel.info.images.Length; i++)
		{
			AddImage(i, Profile.currentLevel.info.images[i]);
		}
		images[images.Count - 1].OnMoveComplete += OnImageMoveComplete;
		// Images are placed instantly, without animation, for the first layout.
		ArrangeImages(false);

		selectedImages = new List<LevelImage>();

		sourceLine.SetActive(false);
		lines = new List<ConnectionLine>();
		// With N images there are N - 1 lines.
		for (int i = 0; i < images.Count - 1; i++)
		{
			AddLine(i);
		}

		AdsManager.OnBannerShow += OnBannerShow;
		AdsManager.OnBannerHide += OnBannerHide;
		UpdateBannerOffset();
		// At this point showFactor is 0, so the level starts 24 units down and Show slides it up.
		UpdatePosition();

		Show();

		// The title stays hidden until the level is completed or a step-0 hint reveals it.
		titleCanvasGroup.alpha = 0;

		Localizing.OnLanguageChange += OnLanguageChange;
		OnLanguageChange();

		SendStartStatistic();

		hintStepLabel.gameObject.SetActive(false);
	}

	/// <summary>
	/// The static events and DOTween setters refer to this object, so they are removed and killed
	/// here to keep them from calling into a destroyed level.
	/// </summary>
	void OnDestroy()
	{
		instance = null;

		StopAllCoroutines();

		Localizing.OnLanguageChange -= OnLanguageChange;

		AdsManager.OnBannerShow -= OnBannerShow;
		AdsManager.OnBannerHide -= OnBannerHide;

		if (showTween != null)
		{
			showTween.Kill();
		}
		if (offsetTween != null)
		{
			offsetTween.Kill();
		}
	}

	void OnLanguageChange()
	{
		LevelIdInfo levelInfo = Info.GetLevel(Profile.currentLevel.id);
        title.text = levelInfo.title;
	}

	void OnBannerShow()
	{
		UpdateBannerOffset();
		UpdatePosition();
	}

	void OnBannerHide()
	{
		UpdateBannerOffset();
		UpdatePosition();
	}

	void UpdateBannerOffset()
	{
		// Example: bannerHeight 100 gives 100 / 100 / 2 + 0.2 = 0.7 units of lift, applied only
		// while the banner is shown.
		float bannerNormalizedHeight = AdsManager.bannerHeight / 100f / 2f + 0.2f;
		bannerOffset = AdsManager.isBannerShown ? bannerNormalizedHeight : 0f;
	}

	/// <summary>
	/// The centre of the ring is the local origin, so the negated position of the last selected
	/// image points away from it. The offset falls back to zero when nothing or everything is
	/// selected.
	/// </summary>
	void UpdateOffset()
	{
		Vector3 offset = Vector3.zero;
		if (selectedImages.Count > 0 && selectedImages.Count != images.Count)
		{
			offset = -Vector3.Normalize(selectedImages[selectedImages.Count - 1].transform.localPosition);
		}
		if (!Equals(offsetNormal, offset))
		{
			// Any running offset tween is killed so a new target does not fight the old one.
			if (offsetTween != null)
			{
				offsetTween.Kill();
			}
			offsetTween = DOTween.To(() =>
			{
				return offsetNormal;
			}, x =>
			{
				offsetNormal = x;
			}, offset, 0.75f).SetEase(Ease.OutCubic).SetUpdate(true).OnUpdate(UpdatePosition);
		}
	}

	/// <summary>
	/// Combines the safe area, banner lift, show slide, Blitz lift and selection offset into one
	/// local position. Every tween calls this from OnUpdate.
	/// </summary>
	void UpdatePosition()
	{
		float safeAreaHeight = 0f;
		if (safeAreaRectTransform != null)
		{
			float screenAspectRatio = (float)Screen.height / (float)Screen.width;
			// Scales 9.6 units of height by the screen's aspect relative to 16:9, with 9.6 as the
			// minimum. Example: 1080x2340 gives 2.1667 * 9.6 / 1.7778 = 11.7.
			float targetHeight = screenAspectRatio * 9.6f / (16f / 9f);
			if (targetHeight < 9.6f)
			{
				targetHeight = 9.6f;
			}
			float sastop = (1f - safeAreaRectTransform.anchorMax.y) * targetHeight * 2f;
			float sasbottom = safeAreaRectTransform.anchorMin.y * targetHeight * 2f;

			// With targetHeight 11.7, anchorMax.y 0.95 and anchorMin.y 0.03, sastop is 1.17 and
			// sasbottom is 0.702, so the result is (-1.17 + 0.702) / 2 = -0.234.
			safeAreaHeight = (-sastop + sasbottom) / 2f;
		}

		float bottomOffset = 0.6f + safeAreaHeight + bannerOffset;
		// showFactor 0 adds -24; showFactor 1 adds nothing.
		bottomOffset += -24f * (1f - showFactor);
        if (Profile.gameMode == GameMode.Blitz)
        {
            bottomOffset += 0.2f;
        }
		transform.localPosition = new Vector3(0f, bottomOffset, 0f) + offsetNormal * 0.4f;
	}

	/// <summary>
	/// Uses a 0.5 s delay and then a 0.75 s rise. SetUpdate(true) is needed because timeScale is 0
	/// from Awake.
	/// </summary>
	void Show()
	{
		showTween = DOTween.To(() =>
		{
			return showFactor;
		}, x =>
		{
			showFactor = x;
		}, 1f, 0.75f).SetDelay(0.5f).SetEase(Ease.OutCubic).SetUpdate(true).
			OnUpdate(UpdatePosition).OnComplete(ShowComplete);
	}

	void ShowComplete()
	{
		// Time resumes only if no window opened during the intro; otherwise the window's own close
		// handler resumes it.
		if (WindowsManager.isAllWindowsClosed)
		{
			Time.timeScale = 1;
		}
	}

	void SendStartStatistic()
	{
		Answers.LogLevelStart("Level " + Profile.currentLevel.id);
	}

	void SendEndStatistic()
	{
		float time = Time.time - startTime;

		Dictionary<string, object> customAttributes = new Dictionary<string, object>();
		customAttributes.Add("Time", time);
		customAttributes.Add("Resets", resetsCount);
		Answers.LogLevelEnd("Level " + Profile.currentLevel.id, 1.0, true, customAttributes);

		FBManager.LogLevelCompleted(Profile.currentLevel.id);

		// Levels "1" and "2" in Normal mode also count as the tutorial.
		if (Profile.gameMode == GameMode.Normal && (Profile.currentLevel.id == "1" || Profile.currentLevel.id == "2"))
		{
			FBManager.LogTutorialCompleted(Profile.currentLevel.id);
		}
	}

	/// <summary>
	/// Chooses the sprite or colour template by kind and parents the clone beside its template. It
	/// stores index as the image's correct chain position and subscribes OnImageSelect.
	/// </summary>
	LevelImage AddImage(int index, ImageInfo info)
	{
		GameObject source = sourceSpriteImage;
		if (info.kind == ImageInfo.Kind.Color)
		{
			source = sourceColorImage;
		}
		GameObject sample = Instantiate(source);
		sample.name = "Image" + index;
		sample.transform.SetParent(source.transform.parent, false);
		sample.SetActive(true);
		LevelImage image = sample.GetComponent<LevelImage>();
		image.index = index;
		image.info = info;
		image.OnSelect += OnImageSelect;
		images.Add(image);
		return image;
	}

	void OnImageMoveComplete(LevelImage image)
	{
		if (OnImagesMoveComplete != null)
		{
			OnImagesMoveComplete();
		}
	}

	ConnectionLine AddLine(int index)
	{
		GameObject sample = Instantiate(sourceLine);
		sample.name = "Line" + index;
		sample.transform.SetParent(sourceLine.transform.parent, false);
		sample.SetActive(true);
		ConnectionLine line = sample.GetComponent<ConnectionLine>();
		lines.Add(line);
		return line;
	}

	/// <summary>
	/// Builds a random permutation of slots. Each image draws up to 10 random free slots, trying to
	/// avoid both its solved slot (index) and its current slot (positionIndex). After 10 misses it
	/// keeps the last slot drawn, which happens for example when the only free slot left is its
	/// own.
	/// </summary>
	void ArrangeImages(bool animated)
	{
		List<int> indexes = new List<int>();
		for (int i = 0; i < images.Count; i++)
		{
			indexes.Add(i);
		}
		List<LevelImage> unarrangedImages = new List<LevelImage>(images);
		for (int i = 0; i < images.Count; i++)
		{
			LevelImage image = unarrangedImages[UnityEngine.Random.Range(0, unarrangedImages.Count)];
			unarrangedImages.Remove(image);
			int positionIndex = 0;
			int freeIndex = 0;
			int attempts = 0;
			do
			{
				freeIndex = UnityEngine.Random.Range(0, indexes.Count);
				positionIndex = indexes[freeIndex];
				if (positionIndex != image.index && positionIndex != image.positionIndex)
				{
					break;
				}
				attempts++;
			} while (attempts < 10);
			// The chosen slot is removed, so no two images share a slot.
			indexes.RemoveAt(freeIndex);
			Vector3 position = imagePositions[positionIndex];
			image.SetPosition(positionIndex, position, animated, false);
		}
	}

    void CheckImages()
    {
        // A single selection is never checked, so any first tap is accepted; order is judged from
        // the second tap on.
        if (selectedImages.Count > 1)
        {
            // An ascending chain must read 0, 1, 2…; a descending chain with 5 images must read 4,
            // 3, 2, 1, 0. A chain starting anywhere else resets at once.
            if (selectedImages[0].index == 0)
            {
                for (int i = 0; i < selectedImages.Count; i++)
                {
                    if (selectedImages[i].index != i)
                    {
                        ResetImages();
                        return;
                    }
                }
            }
            else if (selectedImages[0].index == images.Count - 1)
            {
                for (int i = 0; i < selectedImages.Count; i++)
                {
                    if (selectedImages[i].index != images.Count - i - 1)
                    {
                        ResetImages();
                        return;
                    }
                }
            }
            else
            {
                ResetImages();
                return;
            }
        }

        // Reaching this point with every image selected means the whole chain passed the order
        // check, so the level is solved.
        if (selectedImages.Count == images.Count)
        {
            // Time is paused for the finish; the tweens below are unscaled, so they still animate.
            Time.timeScale = 0;

            SoundManager.PlaySoundFX("correct");

            completed = true;
			// Only Normal and Daily modes store the completed state on the level profile.
			if (Profile.gameMode == GameMode.Normal || Profile.gameMode == GameMode.Daily)
			{
				Profile.currentLevel.state = LevelState.Completed;
			}

			for (int i = 0; i < selectedImages.Count; i++)
            {
                // Each image animates into its solved slot, which lays the ring out in chain
                // order.
                selectedImages[i].SetPosition(selectedImages[i].index, imagePositions[selectedImages[i].index], true, true);
                selectedImages[i].ShowParticles(true);
            }
            buttonsCanvasGroup.DOFade(0f, 0.5f).SetEase(Ease.OutCubic).SetUpdate(true);
            ShowTitle();

            touchMask.SetActive(true);
            handPointer.ShowContinue();
            touchMessage.Show();

            SendEndStatistic();

			recordMessages.ShowFinishMessage();

			if (Profile.gameMode == GameMode.Blitz)
			{
				blitzControl.Stop();
			}
        }
        else if (selectedImages.Count == 1)
            SoundManager.PlaySoundFX("select_2");
        else if (selectedImages.Count == 2)
            SoundManager.PlaySoundFX("select_3");
        else if (selectedImages.Count == 3)
            SoundManager.PlaySoundFX("select_4");
        else if (selectedImages.Count == 4)
            SoundManager.PlaySoundFX("select_5");
        else if (selectedImages.Count == 5)
            SoundManager.PlaySoundFX("select_6");
        else if (selectedImages.Count == 6)
            SoundManager.PlaySoundFX("select_7");
        else if (selectedImages.Count == 7)
            SoundManager.PlaySoundFX("select_7");
    }

	void ShowTitle()
	{
		titleCanvasGroup.DOFade(1f, 1f).SetEase(Ease.OutCubic).SetUpdate(true);
	}

	/// <summary>
	/// UpdateSelectedImages cuts the selection back to the hint-preselected images before the
	/// reshuffle. The hint prompt appears every Settings.resetsCountToHint resets, and the counter
	/// restarts whether or not the prompt is allowed.
	/// </summary>
	void ResetImages()
	{
		SoundManager.PlaySoundFX("wrong");

		resetsCount++;
		resetsCountToHint++;
		completed = false;
		UpdateSelectedImages();
		ArrangeImages(true);
		if (resetsCountToHint == Settings.resetsCountToHint)
		{
			resetsCountToHint = 0;
			if (canShowHintConfirm)
			{
				ShowHintConfirmDialog();
			}
		}
	}

	void OnImageSelect(LevelImage image)
	{
		// A second tap on an image already in the chain is ignored.
		if (!selectedImages.Contains(image))
		{
			image.SetSelected(true);
			selectedImages.Add(image);

			UpdateImageParticles();
			UpdateOffset();

			// CheckImages runs after the particle and offset updates. A reset inside it redoes
			// both for the cut-down selection.
			CheckImages();

			if (OnSelectionChanged != null)
			{
				OnSelectionChanged();
			}
		}
	}

	/// <summary>
	/// Rebuilds the selection from the hint alone. Example: hintStep 3 with 6 images and reverse
	/// gives images 5, 4, 3. A hintStep of 0 or less gives an empty selection. Images not kept are
	/// deselected.
	/// </summary>
	void UpdateSelectedImages()
	{
		List<LevelImage> newSelectedImages = new List<LevelImage>();
		for (int i = 0; i < hintStep; i++)
        {
			if (isHintReverse)
			{
				images[images.Count - i - 1].SetSelected(true);
				newSelectedImages.Add(images[images.Count - i - 1]);
			}
			else
			{
				images[i].SetSelected(true);
				newSelectedImages.Add(images[i]);
			}
		}
		for (int i = 0; i < selectedImages.Count; i++)
		{
			if (!newSelectedImages.Contains(selectedImages[i]))
			{
				selectedImages[i].SetSelected(false);
			}
		}
		selectedImages = newSelectedImages;

		UpdateImageParticles();
		UpdateOffset();

		if (OnSelectionChanged != null)
		{
			OnSelectionChanged();
		}
	}

	void UpdateImageParticles()
	{
		if (selectedImages.Count == 0)
		{
			for (int i = 0; i < images.Count; i++)
			{
				images[i].ShowParticles(false);
			}
		}
		else
		{
			for (int i = 0; i < images.Count; i++)
			{
				// Only the chain's last image, the one the next tap must follow, shows particles.
				images[i].ShowParticles(images[i] == selectedImages[selectedImages.Count - 1]);
			}
		}
	}

	void Update()
	{
		// Escape (the Android back key) continues after completion and pauses otherwise, and only
		// while no window is open.
		if (WindowsManager.isAllWindowsClosed && Input.GetKeyDown(KeyCode.Escape))
		{
			if (completed)
			{
				OnTouchMaskClick();
			}
			else
			{
				OnPauseButtonClick();
			}
		}
	}

	void LateUpdate()
	{
		int connectionLinesCount = -1;
		for (int i = 0; i < selectedImages.Count - 1; i++)
        {
            lines[i].SetPositions(selectedImages[i].transform.localPosition, selectedImages[i + 1].transform.localPosition);
			connectionLinesCount = i;
		}
		connectionLinesCount++;
		for (int i = connectionLinesCount; i < lines.Count; i++)
		{
			lines[i].Hide();
		}
	}

	public void OnPauseButtonClick()
	{
		SoundManager.PlaySoundFX("tap");

		// Time resumes only when the pause window finishes hiding.
		Time.timeScale = 0;
        PauseWindow window = (PauseWindow)WindowsManager.ShowWindow("PauseWindow", false);
        window.OnHideComplete += (Window window2) =>
        {
            Time.timeScale = 1;
        };
	}

	public void OnTouchMaskClick()
	{
		if (touchMaskClicked)
		{
			return;
		}
		touchMaskClicked = true;

		handPointer.HideContinue();

		// Thresholds are checked from third to first, so a player past several thresholds gets one
		// prompt and is recorded at the highest one. rateUsShowedForLevel stops a threshold from
		// prompting twice, and the third threshold also turns the prompt off for good.
		int numberOfCompletedLevels = Profile.GetNumberOfCompletedLevels();
		bool rateUs = false;
		if (!Profile.rateUsNeverShowAgain && Profile.gameMode == GameMode.Normal)
		{
			if (numberOfCompletedLevels >= Settings.thirdLevelsCountToRateUs && Profile.rateUsShowedForLevel < Settings.thirdLevelsCountToRateUs)
			{
				Profile.rateUsShowedForLevel = Settings.thirdLevelsCountToRateUs;
				Profile.rateUsNeverShowAgain = true;
				rateUs = true;
			}
			else if (numberOfCompletedLevels >= Settings.secondLevelsCountToRateUs && Profile.rateUsShowedForLevel < Settings.secondLevelsCountToRateUs)
			{
				Profile.rateUsShowedForLevel = Settings.secondLevelsCountToRateUs;
				rateUs = true;
			}
			else if (numberOfCompletedLevels >= Settings.firstLevelsCountToRateUs && Profile.rateUsShowedForLevel < Settings.firstLevelsCountToRateUs)
			{
				Profile.rateUsShowedForLevel = Settings.firstLevelsCountToRateUs;
				rateUs = true;
			}
		}

		if (rateUs)
		{
			ConfirmDialog window = (ConfirmDialog)WindowsManager.ShowWindow("ConfirmDialog", false);
			window.kind = MessageDialog.Kind.Rate;
			window.message.text = Strings.Get("RateUs_Message");
			window.OnYes += () =>
			{
				Profile.rateUsNeverShowAgain = true;
				Application.OpenURL(Settings.rateUsURL);
			};
			// The next level loads after the rate dialog closes, whichever button was pressed.
			window.OnHideComplete += (Window window2) =>
			{
				PlayNextLevel();
			};
		}
		else
		{
			PlayNextLevel();
		}
	}

	/// <summary>
	/// During the first Settings.firstEasyLevelsCountInBlitz levels, the draw covers only the first
	/// presetEasyLevelsCount - blitzLevelsCount unsolved ids. Example: a preset of 5 draws from 5
	/// ids, then from 4, and so on. Each drawn id is removed and counted.
	/// </summary>
	LevelProfile GetNextBlitzLevel()
	{
		int count = Profile.unsolvedBlitzLevelIds.Count;
		if (Profile.blitzLevelsCount < Settings.firstEasyLevelsCountInBlitz)
		{
			count = Info.presetEasyLevelsCount - Profile.blitzLevelsCount;
		}

		string id = Profile.unsolvedBlitzLevelIds[UnityEngine.Random.Range(0, count)];
		Profile.unsolvedBlitzLevelIds.Remove(id);
		Profile.blitzLevelsCount++;

		return Profile.levelsList.LoadLevelInfo(id);
	}

	public void PlayNextLevel(bool exitIfLoadingError = true)
	{
		if (Profile.gameMode == GameMode.Normal)
		{
			// In Normal mode the last level of the current page's episode returns to the level
			// list instead of continuing.
			int index = Info.GetLevelIndexInEpisode(Profile.currentLevel.id);
			if (index == Info.episodes[Profile.levelsList.pageIndex].levels.Count - 1)
			{
				ScenesManager.LoadScene("LevelsList");
			}
			else
			{
				LevelProfile nextLevel = Profile.nextLevel;
				LoadNextLevel(nextLevel, exitIfLoadingError, "LevelsList");
			}
		}
		else if (Profile.gameMode == GameMode.Blitz)
		{
			// An empty unsolved list ends the Blitz run with its finish window.
			if (Profile.unsolvedBlitzLevelIds.Count == 0)
			{
				WindowsManager.HideAllWindows(false);
				WindowsManager.ShowWindow("BlitzFinishWindow", false);
			}
			else
			{
				LevelProfile nextLevel = GetNextBlitzLevel();
				LoadNextLevel(nextLevel, exitIfLoadingError, "LevelsList");
			}
		}
		else if (Profile.gameMode == GameMode.Theme)
		{
			int index = Profile.currentTheme.levels.IndexOf(Profile.currentLevel);
			index++;
			if (index == Profile.currentTheme.levels.Count)
			{
				ScenesManager.LoadScene("LevelsList");
			}
			else
			{
				LevelProfile nextLevel = Profile.currentTheme.levels[index];
				LoadNextLevel(nextLevel, exitIfLoadingError, "LevelsList");
			}
		}
		else if (Profile.gameMode == GameMode.Daily)
		{
			int index = Profile.dailyLevels.IndexOf(Profile.currentLevel);
			index++;
			if (index == Profile.dailyLevels.Count)
			{
				ScenesManager.LoadScene("Lobby");
			}
			else
			{
                LevelProfile nextLevel = Profile.dailyLevels[index];
                LoadNextLevel(nextLevel, exitIfLoadingError, "Lobby");
            }
		}
	}

	/// <summary>
	/// Takes one of three paths. A local level loads its info and syncs pageIndex to its episode. A
	/// level whose bundle is already present loads directly. Any other level downloads its bundle
	/// behind a waiting window.
	/// </summary>
	void LoadNextLevel(LevelProfile nextLevel, bool exitIfLoadingError, string exitScene = "LevelsList")
	{
		if (nextLevel.source == LevelSource.Local)
		{
			Profile.currentLevel = nextLevel;
			Profile.levelsList.LoadLevelInfo(Profile.currentLevel.id);
			// pageIndex follows the new level's episode, which the episode-end check in
			// PlayNextLevel reads.
			Profile.levelsList.pageIndex = Info.GetEpisodeIndex(Info.GetEpisodeByLevel(Profile.currentLevel.id).id);
			ScenesManager.LoadScene("Level");
		}
		else if (nextLevel.assetBundle != null)
		{
			Profile.currentLevel = nextLevel;
			ScenesManager.LoadScene("Level");
		}
		else
		{
			waitingWindow = (WaitingWindow)WindowsManager.ShowWindow("WaitingWindow", false);
			waitingWindow.message.text = Strings.Get("LoadingLevel_Message");
			Profile.levelsList.LoadLevelBundle(nextLevel.id, (successResult) =>
			{
				Profile.currentLevel = nextLevel;
				ScenesManager.LoadScene("Level");
			}, (errorResult) =>
			{
				// On a failed download, the dialog can only close through a button. Yes retries
				// the same level. No skips to another level in Blitz; in other modes it exits to
				// exitScene when exitIfLoadingError is set.
				waitingWindow.Close();
				waitingWindow = null;

				bool tryAgain = false;
				bool playNext = false;
				bool exit = false;
				ConfirmDialog window = (ConfirmDialog)WindowsManager.ShowWindow("ConfirmDialog", false);
				window.kind = MessageDialog.Kind.NoInternet;
				window.message.text = Strings.Get("LoadingLevel_ErrorRepeat");
				window.closeOnClickOutside = false;
				window.OnNo = () =>
				{
					if (Profile.gameMode == GameMode.Blitz)
					{
						playNext = true;
					}
					else
					{
						exit = exitIfLoadingError;
					}
				};
				window.OnYes = () =>
				{
					tryAgain = true;
				};
				// The choices are only recorded in flags and acted on once the dialog has finished
				// hiding, so the dialog is gone before a scene change or a retry.
				window.OnHideComplete = (Window window2) =>
				{
					if (playNext)
					{
						PlayNextLevel();
					}
					if (exit)
					{
						ScenesManager.LoadScene(exitScene);
					}
					if (tryAgain)
					{
						LoadNextLevel(nextLevel, exitIfLoadingError, exitScene);
					}
				};
			});
		}
	}

	public void OnSkipButtonClick()
	{
		SoundManager.PlaySoundFX("tap");

		// The skip button does something only in Blitz mode.
		if (Profile.gameMode == GameMode.Blitz)
		{
			Time.timeScale = 0;

			SkipWindow window = (SkipWindow)WindowsManager.ShowWindow("SkipWindow", false);
			window.OnHideComplete += (Window window2) =>
			{
				Time.timeScale = 1;
			};
		}
	}

	public void OnHintButtonClick()
	{
		SoundManager.PlaySoundFX("tap");

		ShowHintDialog();
	}

	/// <summary>
	/// Pauses time and shows the step the hint would reach, worked out by UseHint's rules except
	/// for UseHint's extra step when a single end image is selected. The hint is applied when the
	/// player chooses it, and it is shown only after the window closes and time resumes.
	/// </summary>
	public void ShowHintDialog()
	{
		bool useHint = false;

		resetsCountToHint = 0;

		Time.timeScale = 0;

		HintWindow window = (HintWindow)WindowsManager.ShowWindow("HintWindow", false);
		if (selectedImages.Count > 1)
		{
			window.hintStep = selectedImages.Count + 1;
		}
		else
		{
			if (hintStep <= 0)
			{
				window.hintStep = hintStep + 1;
			}
			else
			{
				window.hintStep = Mathf.Max(hintStep + 1, selectedImages.Count + 1);
			}
		}
		window.OnUseHint += () =>
		{
			useHint = true;

			UseHint();
		};
		window.OnHideComplete += (Window window2) =>
		{
			Time.timeScale = 1;

			if (useHint)
			{
				ShowHint();
			}
		};
	}

	/// <summary>
	/// The message key depends on hintStep + 1. Yes spends a stored hint if one is left; otherwise
	/// it opens the hint dialog after closing. No turns the prompt off for this level.
	/// </summary>
	public void ShowHintConfirmDialog()
	{
		bool useHint = false;
		bool hintUsed = false;

		Time.timeScale = 0;

		ConfirmDialog window = (ConfirmDialog)WindowsManager.ShowWindow("ConfirmDialog", false);
		window.kind = MessageDialog.Kind.Hint;
		window.message.text = string.Format(Strings.Get("HintConfirm_Message" + (hintStep + 1)), title.text);
		window.OnYes += () =>
		{
			useHint = true;
			if (Profile.hintsCount > 0)
			{
				Profile.hintsCount--;
				UseHint();
				hintUsed = true;
			}
		};
		window.OnNo += () =>
		{
			canShowHintConfirm = false;
		};
		window.OnHideComplete += (Window window2) =>
		{
			Time.timeScale = 1;

			if (useHint)
			{
				if (hintUsed)
				{
					ShowHint();
				}
				else
				{
					ShowHintDialog();
				}
			}
		};
	}

	/// <summary>
	/// With two or more images selected (already a valid chain, or CheckImages would have reset
	/// it), the hint covers one image past it; for example 3 selected gives 4. With fewer selected,
	/// hintStep moves from -1 to 0 (title only) and then to 1 and beyond.
	/// </summary>
	void UseHint()
	{
		if (selectedImages.Count > 1)
		{
			hintStep = selectedImages.Count + 1;
			if (selectedImages[0].index == images.Count - 1)
			{
				isHintReverse = true;
			}
		}
		else
		{
			if (hintStep <= 0)
			{
				hintStep = hintStep + 1;
				if (hintStep == 1 && selectedImages.Count == 1 && selectedImages[0].index == images.Count - 1)
				{
					isHintReverse = true;
				}
				// When the player has already tapped one end image, that image covers step 1, so
				// the hint jumps to step 2; starting at the last image also turns on reverse.
				if (hintStep == 1 && selectedImages.Count == 1)
				{
					if (selectedImages[0].index == 0 || selectedImages[0].index == images.Count - 1)
					{
						hintStep = hintStep + 1;
					}
				}
			}
			else
			{
				hintStep = Mathf.Max(hintStep + 1, selectedImages.Count + 1);
				if (selectedImages[0].index == images.Count - 1)
				{
					isHintReverse = true;
				}
			}
		}

		hintStepLabel.text = hintStep.ToString();
	}

	/// <summary>
	/// Step 0 only shows a message naming the level and fades the title in as the message hides.
	/// Any other step rebuilds the selection and runs CheckImages, which completes the level when
	/// hintStep equals images.Count.
	/// </summary>
	void ShowHint()
	{
		if (hintStep == 0)
		{
			Time.timeScale = 0;

			MessageDialog window = (MessageDialog)WindowsManager.ShowWindow("MessageDialog", false);
			window.kind = MessageDialog.Kind.Hint;
			window.message.text = string.Format(Strings.Get("UseHint_Message"), title.text);
			window.OnHideStart += (Window window2) =>
			{
				ShowTitle();
			};
			window.OnHideComplete += (Window window2) =>
			{
				Time.timeScale = 1;
			};
		}
		else
		{
			UpdateSelectedImages();
			CheckImages();
		}
	}
}
