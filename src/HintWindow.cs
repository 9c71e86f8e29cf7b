/*
 * Offers three ways to get a hint: spend a stored one, watch a rewarded ad for one, or buy a pack
 * through the store. Start fills every label and subscribes to profile, ad and purchase events,
 * and OnDestroy removes the same handlers, so the window reacts to these shared static managers
 * only while it exists. Spending a hint subtracts it, closes the window and then calls OnUseHint.
 * Ad and purchase results arrive through callbacks and end in a MessageDialog, opened after a
 * short wait so that it follows the closing windows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using Fabric;

public class HintWindow : WideWindow {
    /// <summary>
    /// Invoked after a hint has been spent and Close has been called; the subscriber decides what
    /// the hint does.
    /// </summary>
    public Action OnUseHint;

    [Space]
    public GameObject hintButton;
    public GameObject disabledHintButton;

    [Space]
    public Text message;
    public Text hintButtonLabel;
    public Text disabledHintButtonLabel;
    public Text adsButtonLabel;

    [Space]
    public GameObject buyButton;
    public Text buyButtonLabel;
    public Text priceLabel;
    public Text currencyLabel;

    public GameObject disabledBuyButton;
    public Text disabledBuyButtonLabel;

    [HideInInspector]
    public int hintStep = 0;
    private int requiredHintsCount = 0;
    private int adsHintsCount = 0;
    /// <summary>
    /// Set when the rewarded ad reports it finished, then read and cleared when the ad hides, which
    /// lets OnRewardedHide tell a watched ad from one closed early.
    /// </summary>
    private bool adsFinished = false;
    private WaitingWindow waitingWindow = null;
    private string messageText = string.Empty;
    /// <summary>
    /// Index into both PurchaseManager.consumableRewards and PurchaseManager.products, so the buy
    /// label, the price and the bought product all come from the same position.
    /// </summary>
    private int productIndex = 1;

    protected override void Start() {
        base.Start();

        EpisodeInfo episode = Info.episodes[Profile.levelsList.pageIndex];

        //Hint
        requiredHintsCount = 1;
        // Kept apart from the label because OnHintsCountChange rebuilds message.text from it on
        // every change.
        messageText = (string)Strings.Get("HintWindow_Message" + hintStep);
        // GetNumericEnding receives the count and the _One, _Two and _Five forms, and its result
        // is the word placed after the number.
        string hints = MyUtils.GetNumericEnding(requiredHintsCount, (string)Strings.Get("UseHint_One"), (string)Strings.Get("UseHint_Two"), (string)Strings.Get("UseHint_Five"));
        hintButtonLabel.text = string.Format((string)Strings.Get("HintWindow_UseHints"), requiredHintsCount, hints);
        disabledHintButtonLabel.text = hintButtonLabel.text;

        //Ads
        adsHintsCount = 1;
        hints = MyUtils.GetNumericEnding(adsHintsCount, (string)Strings.Get("UseHint_One"), (string)Strings.Get("UseHint_Two"), (string)Strings.Get("UseHint_Five"));
        adsButtonLabel.text = string.Format((string)Strings.Get("HintWindow_GetHints"), adsHintsCount, hints);

        //Purchases
        hints = MyUtils.GetNumericEnding(PurchaseManager.consumableRewards[productIndex].value, (string)Strings.Get("UseHint_One"), (string)Strings.Get("UseHint_Two"), (string)Strings.Get("UseHint_Five"));
        buyButtonLabel.text = string.Format((string)Strings.Get("HintWindow_BuyHints"), PurchaseManager.consumableRewards[productIndex].value, hints);
        disabledBuyButtonLabel.text = buyButtonLabel.text;


        //Others
        Profile.OnHintsCountChange += OnHintsCountChange;
        // Called once directly so the message and the hint buttons match the current count before
        // any change event arrives.
        OnHintsCountChange();

        AdsManager.OnRewardedFailed += OnRewardedFailed;
        AdsManager.OnRewardedShow += OnRewardedShow;
        AdsManager.OnRewardedFinished += OnRewardedFinished;
        AdsManager.OnRewardedHide += OnRewardedHide;

        // Until the store is ready, the disabled buy button stands in; OnPurchaseManagerInit swaps
        // the buttons back and fills the price. If the store is already initialized, that method
        // runs at once.
        if (!PurchaseManager.isInitialized) {
            buyButton.SetActive(false);
            disabledBuyButton.SetActive(true);

            PurchaseManager.OnInit += OnPurchaseManagerInit;
            PurchaseManager.OnInitFail += OnPurchaseManagerInitFail;

            PurchaseManager.Init();
        } else {
            buyButton.SetActive(true);
            disabledBuyButton.SetActive(false);

            OnPurchaseManagerInit();
        }

        PurchaseManager.OnPurchase += OnPurchase;
        PurchaseManager.OnPurchaseFail += OnPurchaseFail;
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        // Every handler added in Start is removed here, including the init handlers; removing one
        // that OnPurchaseManagerInit already removed has no effect on a C# delegate.
        Profile.OnHintsCountChange -= OnHintsCountChange;

        AdsManager.OnRewardedFailed -= OnRewardedFailed;
        AdsManager.OnRewardedShow -= OnRewardedShow;
        AdsManager.OnRewardedFinished -= OnRewardedFinished;
        AdsManager.OnRewardedHide -= OnRewardedHide;

        PurchaseManager.OnInit -= OnPurchaseManagerInit;
        PurchaseManager.OnInitFail -= OnPurchaseManagerInitFail;
        PurchaseManager.OnPurchase -= OnPurchase;
        PurchaseManager.OnPurchaseFail -= OnPurchaseFail;
    }

    #region Hint
    /// <summary>
    /// Builds the count sentence with one branch per case, then shows the enabled hint button only
    /// when the count reaches requiredHintsCount. With requiredHintsCount 1: 0 hints gives the
    /// _Zero text and the disabled button, 1 gives _One, and 3 gives _Many.
    /// </summary>
    private void OnHintsCountChange() {
        string hintsValue = string.Empty;

        string hints = MyUtils.GetNumericEnding(Profile.hintsCount, (string)Strings.Get("Hint_One"), (string)Strings.Get("Hint_Two"), (string)Strings.Get("Hint_Five"));

        if (Profile.hintsCount == 0) {
            hintsValue = (string)Strings.Get("HintWindow_HintsCount_Zero");
        } else if (Profile.hintsCount < requiredHintsCount) {
            hintsValue = string.Format((string)Strings.Get("HintWindow_HintsCount_NotEnough"), Profile.hintsCount, hints);
        } else if (Profile.hintsCount == 1) {
            hintsValue = string.Format((string)Strings.Get("HintWindow_HintsCount_One"), Profile.hintsCount, hints);
        } else {
            hintsValue = string.Format((string)Strings.Get("HintWindow_HintsCount_Many"), Profile.hintsCount, hints);
        }

        message.text = messageText + "\n" + hintsValue;

        hintButton.SetActive(Profile.hintsCount >= requiredHintsCount);
        disabledHintButton.SetActive(Profile.hintsCount < requiredHintsCount);
    }

    /// <summary>
    /// Ignores clicks until the window is shown, and also when there are too few hints.
    /// </summary>
    public void OnHintButtonClick() {
        if (!shown) { return; }
        if (Profile.hintsCount < requiredHintsCount) { return; }

        SoundManager.PlaySoundFX("tap");

        // Unsubscribing first keeps this closing window's handler out of any notification raised
        // by the decrement below.
        Profile.OnHintsCountChange -= OnHintsCountChange;
        Profile.hintsCount -= requiredHintsCount;

        SendHintStatistic();

        // Close comes before OnUseHint, so the subscriber runs while the window is already hiding.
        Close();

        if (OnUseHint != null) {
            OnUseHint();
        }
    }

    /// <summary>
    /// Sends the current level id with the Use Hint event.
    /// </summary>
    private void SendHintStatistic() {
        Dictionary<string, object> customAttributes = new Dictionary<string, object> {
            { "Level", Profile.currentLevel.id }
        };
        Fabric.Answers.Answers.LogCustom("Use Hint", customAttributes);
    }
    #endregion


    #region Ads
    private void SendRewardedStatistic() {
        Fabric.Answers.Answers.LogCustom("Show Hint Rewarded", null);
        FBManager.LogAdViewed();
    }

    /// <summary>
    /// Keeps the WaitingWindow in waitingWindow because the ad callbacks below close it through
    /// this field.
    /// </summary>
    public void OnAdsButtonClick() {
        if (!shown) { return; }

        SoundManager.PlaySoundFX("tap");

        waitingWindow = (WaitingWindow)WindowsManager.ShowWindow("WaitingWindow");
        waitingWindow.message.text = (string)Strings.Get("HintWindow_LoadingAds");

        AdsManager.ShowRewarded();
    }

    /// <summary>
    /// The failure dialog opens only after the waiting window finishes hiding, and the field is
    /// cleared at that point.
    /// </summary>
    private void OnRewardedFailed() {
        waitingWindow.OnHideComplete += (Window win) => {
            waitingWindow = null;
            StartCoroutine(ShowRewardedFailedMessage());
        };

        waitingWindow.Close();
    }

    private IEnumerator ShowRewardedFailedMessage() {
        yield return new WaitForEndOfFrame();     //waiting for WaitingWindow closing before opening

        MessageDialog dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog");
        dialog.kind = MessageDialog.Kind.NoInternet;
        dialog.message.text = (string)Strings.Get("HintWindow_ErrorLoadingAds");
    }

    private void OnRewardedShow() {
        waitingWindow.Close();
    }

    /// <summary>
    /// Hints are added as soon as the ad reports completion; the dialog waits until OnRewardedHide.
    /// </summary>
    private void OnRewardedFinished() {
        adsFinished = true;

        Profile.hintsCount += adsHintsCount;
    }

    /// <summary>
    /// Hide fires both for watched and for abandoned ads. adsFinished tells them apart and is
    /// reset, so the next ad starts from false.
    /// </summary>
    private void OnRewardedHide() {
        if (adsFinished) {
            SendRewardedStatistic();

            adsFinished = false;
            StartCoroutine(ShowGotHints(adsHintsCount, 0.1f));
        } else {
            StartCoroutine(ShowRewardedClosedMessage());
        }
    }

    private IEnumerator ShowRewardedClosedMessage() {
        yield return new WaitForSecondsRealtime(0.1f);          //waiting for HintWindow closing before opening

        MessageDialog dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog");
        dialog.kind = MessageDialog.Kind.NoAds;
        dialog.message.text = (string)Strings.Get("HintWindow_ErrorViewingAds");
    }
    #endregion


    #region Purchases
    /// <summary>
    /// Unsubscribes from both init events so this runs once per window, then shows the live buy
    /// button with the localized price and currency code of the product.
    /// </summary>
    private void OnPurchaseManagerInit() {
        PurchaseManager.OnInit -= OnPurchaseManagerInit;
        PurchaseManager.OnInitFail -= OnPurchaseManagerInitFail;

        buyButton.SetActive(true);
        disabledBuyButton.SetActive(false);

        priceLabel.text = PurchaseManager.products[productIndex].metadata.localizedPrice.ToString();
        currencyLabel.text = PurchaseManager.products[productIndex].metadata.isoCurrencyCode;
    }

    private void OnPurchaseManagerInitFail() {
    }

    public void OnBuyButtonClick() {
        if (!shown) { return; }
        SoundManager.PlaySoundFX("tap");

        PurchaseManager.BuyProduct(PurchaseManager.products[productIndex].definition.storeSpecificId);
    }

    /// <summary>
    /// Looks up the reward by the product's store id and shows its value in a dialog; the hints
    /// count is not changed here.
    /// </summary>
    private void OnPurchase(Product product) {
        ProductReward reward = PurchaseManager.GetReward(product.definition.storeSpecificId);
        StartCoroutine(ShowGotHints(reward.value, 0.1f));
    }

    private void OnPurchaseFail(Product product) {
    }
    #endregion


    /// <summary>
    /// Shared by the ad and purchase paths. It waits delay seconds of real time, unaffected by
    /// Time.timeScale, then shows a Hint dialog with the count, for example count 1 with the
    /// GotHint_One form.
    /// </summary>
    private IEnumerator ShowGotHints(int count, float delay) {
        yield return new WaitForSecondsRealtime(delay);     //waiting for HintWindow closing before opening

        MessageDialog dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog");
        dialog.kind = MessageDialog.Kind.Hint;

        string hints = MyUtils.GetNumericEnding(count, (string)Strings.Get("GotHint_One"), (string)Strings.Get("GotHint_Two"), (string)Strings.Get("GotHint_Five"));
        dialog.message.text = string.Format((string)Strings.Get("GotHints_Message"), count, hints);
    }

    public void OnCloseButtonClick() {
        SoundManager.PlaySoundFX("tap");
        Close();
    }
}
