/*
 * Shows a dialog where the player spends skip tokens, either to pass the current level or to jump
 * ahead to a chosen later level in the same episode. It can also earn tokens from a rewarded ad or
 * buy them in the store. Start works out the cost, builds the localized text, and subscribes to
 * balance, ad and purchase events; OnDestroy removes those subscriptions. OnSkipsCountChange
 * redraws the balance line and switches between the active and disabled skip buttons whenever the
 * balance changes. In the ad flow, OnRewardedFinished credits tokens and sets adsFinished, and
 * OnRewardedHide reads that flag to choose the follow-up dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class SkipWindow : WideWindow
{
    [Space]
    public GameObject skipButton;
    public GameObject disabledSkipButton;

    [Space]
    public Text message;
    public Text skipButtonLabel;
    public Text disabledSkipButtonLabel;

    public Text adsButtonLabel;

    [Space]
    public GameObject buyButton;
    public Text buyButtonLabel;
    public Text priceLabel;
    public Text currencyLabel;
    public GameObject disabledBuyButton;
    public Text disabledBuyButtonLabel;

    [HideInInspector]
    public LevelProfile skipToLevel;

    /// <summary>
    /// Top part of the message, built once in Start; OnSkipsCountChange appends the current balance
    /// line beneath it on every redraw.
    /// </summary>
    private string messageText = string.Empty;
    /// <summary>
    /// Tokens needed for this skip; both the button state and the balance wording compare the
    /// player's balance against it.
    /// </summary>
    private int requiredSkipsCount;

    private int skipToLevelIndex;
    private int lastLevelIndex;

    /// <summary>
    /// Tokens credited per completed rewarded ad; Start sets it to 1.
    /// </summary>
    private int adsSkipsCount;
    /// <summary>
    /// Set when an ad reaches its end and cleared in OnRewardedHide, so the hide handler can tell a
    /// watched ad from one closed early.
    /// </summary>
    private bool adsFinished = false;

    private WaitingWindow waitingWindow;

    /// <summary>
    /// Index into both PurchaseManager.products and PurchaseManager.consumableRewards, so the price
    /// and the reward shown refer to the same entry.
    /// </summary>
    private int productIndex = 0;

    protected override void Start()
    {
        base.Start();

        EpisodeInfo episode = Info.episodes[Profile.levelsList.pageIndex];

        string ending;

        if (skipToLevel != null)
        {
            // Both indices are positions within the episode of the current page, and the cost is
            // their distance. For example, last reached level 3 and target 5 need 2 tokens.
            lastLevelIndex = Info.GetLevelIndexInEpisode(Profile.GetLastLevelInEpisode(Profile.levelsList.pageIndex).id);

            skipToLevelIndex = Info.GetLevelIndexInEpisode(skipToLevel.id);
            int levelIndex = Info.GetLevelIndexInEpisode(skipToLevel.id);

            requiredSkipsCount = skipToLevelIndex - lastLevelIndex;

            // The key suffix tracks requiredSkipsCount minus one: a cost of 1 picks "_Zero", 2
            // picks "_One", and anything higher picks "_Many". The level number is shown 1-based.
            if (requiredSkipsCount == 1)
                messageText = string.Format(Strings.Get("SkipWindow_SkipLevel_Zero"), levelIndex + 1);
            else if (requiredSkipsCount == 2)
                messageText = string.Format(Strings.Get("SkipWindow_SkipLevel_One"), levelIndex + 1);
            else
                messageText = string.Format(Strings.Get("SkipWindow_SkipLevel_Many"), levelIndex + 1);

            ending = MyUtils.GetNumericEnding(requiredSkipsCount, Strings.Get("Skip_One"), Strings.Get("Skip_Two"), Strings.Get("Skip_Five"));

            if (requiredSkipsCount == 1)
                messageText += string.Format(Strings.Get("SkipWindow_RequiredSkips_One"), requiredSkipsCount, ending);
            else
                messageText += string.Format(Strings.Get("SkipWindow_RequiredSkips_Many"), requiredSkipsCount, ending);
        }
        else
        {
            // Skipping the current level always costs a single token, and the message needs no
            // level number.
            requiredSkipsCount = 1;
            messageText = Strings.Get("SkipWindow_SkipCurrent");
        }

        // The word form is recomputed here because the first branch may not have set it. Both skip
        // buttons share one label.
        ending = MyUtils.GetNumericEnding(requiredSkipsCount, Strings.Get("Skip_One"), Strings.Get("Skip_Two"), Strings.Get("Skip_Five"));

        skipButtonLabel.text = string.Format(Strings.Get("SkipWindow_UseSkips"), requiredSkipsCount, ending);
        disabledSkipButtonLabel.text = skipButtonLabel.text;

        adsSkipsCount = 1;
        ending = MyUtils.GetNumericEnding(adsSkipsCount, Strings.Get("Skip_One"), Strings.Get("Skip_Two"), Strings.Get("Skip_Five"));

        adsButtonLabel.text = string.Format(Strings.Get("SkipWindow_GetSkips"), adsSkipsCount, ending);

        // The buy label quotes how many tokens the product grants, taken from the reward table at
        // productIndex.
        ending = MyUtils.GetNumericEnding(PurchaseManager.consumableRewards[productIndex].value, Strings.Get("Skip_One"), Strings.Get("Skip_Two"), Strings.Get("Skip_Five"));


        buyButtonLabel.text = string.Format(Strings.Get("SkipWindow_BuySkips"), PurchaseManager.consumableRewards[productIndex].value, ending);

        disabledBuyButtonLabel.text = buyButtonLabel.text;

        // The handler is called once right away to draw the initial balance and buttons, so
        // requiredSkipsCount must already be set above.
        Profile.OnSkipsCountChange += OnSkipsCountChange;
        OnSkipsCountChange();

        AdsManager.OnRewardedFailed += OnRewardedFailed;
        AdsManager.OnRewardedShow += OnRewardedShow;
        AdsManager.OnRewardedFinished += OnRewardedFinished;
        AdsManager.OnRewardedHide += OnRewardedHide;

        // The buy button stays disabled until the purchase manager reports that it is ready. On an
        // init failure nothing changes, so the button remains disabled.
        if (!PurchaseManager.isInitialized)
        {
            buyButton.SetActive(false);
            disabledBuyButton.SetActive(true);

            PurchaseManager.OnInit += OnPurchaseManagerInit;
            PurchaseManager.OnInitFail += OnPurchaseManagerInitFail;

            PurchaseManager.Init();
        }
        else
        {
            buyButton.SetActive(true);
            disabledBuyButton.SetActive(false);

            OnPurchaseManagerInit();
        }

        // Purchase events stay subscribed for the window's whole lifetime, so any purchase
        // completed while it is open shows the reward dialog.
        PurchaseManager.OnPurchase += OnPurchase;
        PurchaseManager.OnPurchaseFail += OnPurchaseFail;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Removing a handler that was never added, or was already removed by
        // OnPurchaseManagerInit, has no effect on a C# event.
        Profile.OnSkipsCountChange -= OnSkipsCountChange;

        AdsManager.OnRewardedFailed -= OnRewardedFailed;
        AdsManager.OnRewardedShow -= OnRewardedShow;
        AdsManager.OnRewardedFinished -= OnRewardedFinished;
        AdsManager.OnRewardedHide -= OnRewardedHide;

        PurchaseManager.OnInit -= OnPurchaseManagerInit;
        PurchaseManager.OnInitFail -= OnPurchaseManagerInitFail;

        PurchaseManager.OnPurchase -= OnPurchase;
        PurchaseManager.OnPurchaseFail -= OnPurchaseFail;
    }

    private void OnSkipsCountChange()
    {
        string countMessage = string.Empty;
        string ending = MyUtils.GetNumericEnding(Profile.skipsCount, Strings.Get("Skip_One"), Strings.Get("Skip_Two"), Strings.Get("Skip_Five"));

        // The checks run in this order, so zero always wins. For example, with a cost of 3 and a
        // balance of 2 the "NotEnough" text appears, and with a cost of 1 and a balance of 1 the
        // "One" text appears.
        if (Profile.skipsCount == 0)
            countMessage = Strings.Get("SkipWindow_SkipsCount_Zero");
        else if (Profile.skipsCount < requiredSkipsCount)
            countMessage = string.Format(Strings.Get("SkipWindow_SkipsCount_NotEnough"), Profile.skipsCount, ending);
        else if (Profile.skipsCount == 1)
            countMessage = string.Format(Strings.Get("SkipWindow_SkipsCount_One"), Profile.skipsCount, ending);
        else
            countMessage = string.Format(Strings.Get("SkipWindow_SkipsCount_Many"), Profile.skipsCount, ending);

        message.text = messageText + "\n" + countMessage;

        // Exactly one of the two buttons is active at any time, and the same comparison guards
        // OnSkipButtonClick.
        skipButton.SetActive(Profile.skipsCount >= requiredSkipsCount);
        disabledSkipButton.SetActive(Profile.skipsCount < requiredSkipsCount);
    }

    public void OnSkipButtonClick()
    {
        if (!shown)
            return;

        if (Profile.skipsCount < requiredSkipsCount)
            return;

        SoundManager.PlaySoundFX("tap");

        // The window stops listening before the balance drops, so the deduction below no longer
        // redraws this window while it hands off to the next level.
        Profile.OnSkipsCountChange -= OnSkipsCountChange;

        if (skipToLevel != null)
        {
            // Marks every level from the last reached one up to, but not including, the target.
            // With indices 3 and 5, levels 3 and 4 become Skipped and each is logged.
            for (int i = lastLevelIndex; i < skipToLevelIndex; i++)
            {
                string levelId = Info.episodes[Profile.levelsList.pageIndex].levels[i].id;
                Profile.levelsList.GetLevel(levelId).state = LevelState.Skipped;

                SendSkipsStatistic(levelId);
            }

            Profile.skipsCount -= requiredSkipsCount;

            Profile.currentLevel = skipToLevel;
            Profile.levelsList.LoadLevelInfo(Profile.currentLevel.id);

            // The page index is pointed at the episode that contains the target before the Level
            // scene loads.
            Profile.levelsList.pageIndex = Info.GetEpisodeIndex(Info.GetEpisodeByLevel(Profile.currentLevel.id).id);

            ScenesManager.LoadScene("Level");
        }
        else
        {
            // Only Normal mode levels are marked Skipped; in other modes tokens are still spent.
            if (Profile.gameMode == GameMode.Normal)
                Profile.currentLevel.state = LevelState.Skipped;

            Profile.skipsCount -= requiredSkipsCount;

            SendSkipStatistic();

            // Tokens are deducted and the skip is logged before the next level is requested.
            Level.instance.PlayNextLevel(false);
        }
    }

    /// <summary>
    /// Logs one "Use Skips" event for each level passed over in a multi-level jump.
    /// </summary>
    private void SendSkipsStatistic(string levelId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        parameters.Add("Level", levelId);

        Fabric.Answers.Answers.LogCustom("Use Skips", parameters);
    }

    private void SendSkipStatistic()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        parameters.Add("Level", Profile.currentLevel.id);

        Fabric.Answers.Answers.LogCustom("Use Skip", parameters);

        FBManager.LogLevelSkipped(Profile.currentLevel.id);
    }

    private void SendRewardedStatistic()
    {
        Fabric.Answers.Answers.LogCustom("Show Skip Rewarded", null);

        FBManager.LogAdViewed();
    }

    public void OnAdsButtonClick()
    {
        if (!shown)
            return;

        SoundManager.PlaySoundFX("tap");

        // The waiting window stays up until the ad either shows or fails.
        waitingWindow = (WaitingWindow)WindowsManager.ShowWindow("WaitingWindow", false);
        waitingWindow.message.text = Strings.Get("SkipWindow_LoadingAds");
        AdsManager.ShowRewarded();
    }

    private void OnRewardedFailed()
    {
        // The error dialog waits for the waiting window to finish hiding, and then for the end of
        // a frame, so the two windows never overlap.
        waitingWindow.OnHideComplete += (Window win) =>
        {
            waitingWindow = null;

            StartCoroutine(ShowRewardedFailedMessage());
        };

        waitingWindow.Close();
    }

    IEnumerator ShowRewardedFailedMessage()
    {
        yield return new WaitForEndOfFrame();

        MessageDialog dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog", false);
        dialog.kind = MessageDialog.Kind.NoInternet;
        dialog.message.text = Strings.Get("SkipWindow_ErrorLoadingAds");
    }

    private void OnRewardedShow()
    {
        waitingWindow.Close();
    }

    private void OnRewardedFinished()
    {
        // Tokens are credited as soon as the ad finishes; the dialog confirming them is deferred
        // to OnRewardedHide.
        adsFinished = true;

        Profile.skipsCount += adsSkipsCount;
    }

    private void OnRewardedHide()
    {
        // adsFinished is still false here when no finish event arrived before the ad closed, and
        // that case shows the "viewing" error instead.
        if (adsFinished)
        {
            SendRewardedStatistic();

            adsFinished = false;

            StartCoroutine(ShowGotSkips(adsSkipsCount, 0.1f));
        }
        else
        {
            StartCoroutine(ShowRewardedClosedMessage());
        }
    }

    IEnumerator ShowRewardedClosedMessage()
    {
        // Real-time waiting keeps the delay independent of Time.timeScale.
        yield return new WaitForSecondsRealtime(0.1f);

        MessageDialog dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog", false);
        dialog.kind = MessageDialog.Kind.NoAds; ;
        dialog.message.text = Strings.Get("SkipWindow_ErrorViewingAds");
    }

    private void OnPurchaseManagerInit()
    {
        // The handler unsubscribes itself, so it runs once whether it was called directly from
        // Start or raised by the manager.
        PurchaseManager.OnInit -= OnPurchaseManagerInit;
        PurchaseManager.OnInitFail -= OnPurchaseManagerInitFail;

        buyButton.SetActive(true);
        disabledBuyButton.SetActive(false);

        // Price and currency code come from the store metadata of the same product that
        // OnBuyButtonClick buys.
        priceLabel.text = PurchaseManager.products[productIndex].metadata.localizedPrice.ToString();
        currencyLabel.text = PurchaseManager.products[productIndex].metadata.isoCurrencyCode;
    }

    private void OnPurchaseManagerInitFail()
    {
    }

    public void OnBuyButtonClick()
    {
        if (!shown)
            return;

        SoundManager.PlaySoundFX("tap");

        PurchaseManager.BuyProduct(PurchaseManager.products[productIndex].definition.storeSpecificId);
    }

    private void OnPurchase(Product product)
    {
        // The dialog's count comes from the reward entry for the purchased store id, not from
        // productIndex.
        ProductReward reward = PurchaseManager.GetReward(product.definition.storeSpecificId);

        StartCoroutine(ShowGotSkips(reward.value, 0.1f));
    }

    private void OnPurchaseFail(Product product)
    {

    }

    IEnumerator ShowGotSkips(int count, float delay)
    {
        // The delay uses real time, so the reward dialog still appears after 0.1 s even when
        // Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(delay);

        MessageDialog dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog", false);
        dialog.kind = MessageDialog.Kind.Skip;
        string skipsStr = MyUtils.GetNumericEnding(count, Strings.Get("Skip_One"), Strings.Get("Skip_Two"), Strings.Get("Skip_Five"));
        dialog.message.text = string.Format(Strings.Get("GotSkips_Message"), count, skipsStr);
    }

    public void OnCloseButtonClick()
    {
        SoundManager.PlaySoundFX("tap");
        Close();
    }
}
