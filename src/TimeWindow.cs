/*
 * A wide window that lets the player spend stored times, earn one by watching a rewarded ad, or
 * buy a pack through the purchase manager. Start builds every button label, subscribes to profile,
 * ad and purchase events, and starts purchase initialization when needed; OnDestroy removes each
 * of those subscriptions. Profile.timesCount is the shared state: spending lowers it, a finished
 * ad raises it, and each change redraws the message and swaps the enabled and disabled time
 * buttons. The ad flow shows a WaitingWindow that ad events close, and outcomes are reported
 * afterwards in MessageDialog windows opened from coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Fabric.Answers;

public class TimeWindow : WideWindow {

  /// <summary>
  /// Invoked after times are spent and the window has already started closing.
  /// </summary>
  public System.Action OnUseTime;

  [Space]
  public GameObject timeButton;
  public GameObject disabledTimeButton;
  [Space]
  public Text message;
  public Text timeButtonLabel;
  public Text disabledTimeButtonLabel;
  public Text adsButtonLabel;
  [Space]
  public GameObject buyButton;
  public Text buyButtonLabel;
  public Text priceLabel;
  public Text currencyLabel;
  public GameObject disabledBuyButton;
  public Text disabledBuyButtonLabel;

  /// <summary>
  /// Localized intro text, put before the availability line on every redraw.
  /// </summary>
  string messageText = string.Empty;

  /// <summary>
  /// Set to 1 in Start; the time button is enabled only when the profile holds at least this many
  /// times.
  /// </summary>
  int requiredTimesCount = 0;
  /// <summary>
  /// Times granted for each rewarded ad watched to the end; set to 1 in Start.
  /// </summary>
  int adsTimesCount = 0;
  /// <summary>
  /// Set when an ad is watched to the end, so the following hide event shows the reward dialog
  /// instead of the closed-early dialog; cleared once used.
  /// </summary>
  bool adsFinished = false;

  /// <summary>
  /// The same index picks the count shown from consumableRewards and the price and store id from
  /// products.
  /// </summary>
  int productIndex = 2;

  /// <summary>
  /// Set when an ad is requested; the ad callbacks close it, so they expect OnAdsButtonClick to
  /// have run first.
  /// </summary>
  WaitingWindow waitingWindow = null;

  protected override void Start() {
    base.Start();
    requiredTimesCount = 1;
    messageText = Strings.Get("TimeWindow_Message");
    // GetNumericEnding is given three localized word forms, for one, two and five, and the form it
    // picks for the count fills the label.
    string numStr = MyUtils.GetNumericEnding(requiredTimesCount, Strings.Get("UseTime_One"), Strings.Get("UseTime_Two"), Strings.Get("UseTime_Five"));
    timeButtonLabel.text = string.Format(Strings.Get("TimeWindow_UseTimes"), requiredTimesCount, numStr);
    disabledTimeButtonLabel.text = timeButtonLabel.text;
    adsTimesCount = 1;
    numStr = MyUtils.GetNumericEnding(adsTimesCount, Strings.Get("UseTime_One"), Strings.Get("UseTime_Two"), Strings.Get("UseTime_Five"));
    adsButtonLabel.text = string.Format(Strings.Get("TimeWindow_GetTimes"), adsTimesCount, numStr);
    // The pack size is read from the reward table at productIndex, so the buy label follows the
    // configured reward rather than a fixed number.
    numStr = MyUtils.GetNumericEnding(PurchaseManager.consumableRewards[productIndex].value, Strings.Get("UseTime_One"), Strings.Get("UseTime_Two"), Strings.Get("UseTime_Five"));
    buyButtonLabel.text = string.Format(Strings.Get("TimeWindow_BuyTimes"), PurchaseManager.consumableRewards[productIndex].value, numStr);
    disabledBuyButtonLabel.text = buyButtonLabel.text;

    // Subscribe first, then call the handler once directly so the message and buttons match the
    // current count before any change event arrives.
    Profile.OnTimesCountChange += OnTimesCountChange;
    OnTimesCountChange();

    AdsManager.OnRewardedFailed += OnRewardedFailed;
    AdsManager.OnRewardedShow += OnRewardedShow;
    AdsManager.OnRewardedFinished += OnRewardedFinished;
    AdsManager.OnRewardedHide += OnRewardedHide;

    // Until purchases are ready the disabled buy button is shown and OnInit is awaited; OnInitFail
    // does nothing, so on failure the disabled button stays.
    if (PurchaseManager.isInitialized == false) {
      buyButton.SetActive(false);
      disabledBuyButton.SetActive(true);
      PurchaseManager.OnInit += OnPurchaseManagerInit;
      PurchaseManager.OnInitFail += OnPurchaseManagerInitFail;
      PurchaseManager.Init();
    }
    else {
      buyButton.SetActive(true);
      disabledBuyButton.SetActive(false);
      OnPurchaseManagerInit();
    }

    // Subscribed in both branches; a purchase can only start from the active buy button, which
    // appears after initialization.
    PurchaseManager.OnPurchase += OnPurchase;
    PurchaseManager.OnPurchaseFail += OnPurchaseFail;
  }

  /// <summary>
  /// Removes every handler added in Start; the events are reached through their type names and
  /// would otherwise keep calling into a destroyed window.
  /// </summary>
  protected override void OnDestroy() {
    base.OnDestroy();
    Profile.OnTimesCountChange -= OnTimesCountChange;
    AdsManager.OnRewardedFailed -= OnRewardedFailed;
    AdsManager.OnRewardedShow -= OnRewardedShow;
    AdsManager.OnRewardedFinished -= OnRewardedFinished;
    AdsManager.OnRewardedHide -= OnRewardedHide;
    PurchaseManager.OnInit -= OnPurchaseManagerInit;
    PurchaseManager.OnInitFail -= OnPurchaseManagerInitFail;
    PurchaseManager.OnPurchase -= OnPurchase;
    PurchaseManager.OnPurchaseFail -= OnPurchaseFail;
  }
  
  /// <summary>
  /// Empty override: outside clicks and Escape neither cancel nor close this window, so only the
  /// close button or spending times closes it.
  /// </summary>
  public override void OnOutsideClick() {}

  /// <summary>
  /// Picks the availability text by count. Example with required 1: count 0 gives the zero text and
  /// the disabled button, count 3 gives the many text with the word form for 3 and the enabled
  /// button.
  /// </summary>
  void OnTimesCountChange() {
    string availableMessage = string.Empty;
    string timesStr = MyUtils.GetNumericEnding(Profile.timesCount, Strings.Get("Time_One"), Strings.Get("Time_Two"), Strings.Get("Time_Five"));
    if(Profile.timesCount == 0) {
      availableMessage = Strings.Get("TimeWindow_TimesCount_Zero");
    }
    else if(Profile.timesCount < requiredTimesCount) {
      availableMessage = string.Format(Strings.Get("TimeWindow_TimesCount_NotEnough"), Profile.timesCount, timesStr);
    }
    else if(Profile.timesCount == 1) {
      availableMessage = string.Format(Strings.Get("TimeWindow_TimesCount_One"), Profile.timesCount, timesStr);
    }
    else {
      availableMessage = string.Format(Strings.Get("TimeWindow_TimesCount_Many"), Profile.timesCount, timesStr);
    }
    message.text = messageText + "\n" + availableMessage;

    // Exactly one of the two time buttons is active for any count.
    timeButton.SetActive(Profile.timesCount >= requiredTimesCount);
    disabledTimeButton.SetActive(Profile.timesCount < requiredTimesCount);
  }

  public void OnTimeButtonClick() {
    // Ignores clicks once hiding has begun, since Hide clears shown before the animation.
    if(!shown) {
      return;
    }
    if(Profile.timesCount < requiredTimesCount) {
      return;
    }
    SoundManager.PlaySoundFX("tap");
    // Unsubscribes before spending so the decrement doesn't redraw a window that is about to
    // close.
    Profile.OnTimesCountChange -= OnTimesCountChange;
    Profile.timesCount -= requiredTimesCount;
    SendTimeStatistic();
    Close();

    // The callback runs after Close has started, so listeners see this window already hiding.
    if(OnUseTime != null) {
      OnUseTime();
    }
  }

  void SendTimeStatistic() {
    Dictionary<string, object> eventAttr = new Dictionary<string, object>();
    // Reads the current level's id, so Profile.currentLevel must be set whenever times are spent.
    eventAttr.Add("Level", Profile.currentLevel.id);
    Answers.LogCustom("Use Time", eventAttr);
  }

  void SendRewardedStatistic() {
    Answers.LogCustom("Show Time Rewarded", null);
    FBManager.LogAdViewed();
  }

  public void OnAdsButtonClick() {
    if(!shown) {
      return;
    }
    SoundManager.PlaySoundFX("tap");
    // The waiting window stays up until an ad event closes it: OnRewardedShow on success or
    // OnRewardedFailed on error.
    waitingWindow = (WaitingWindow)WindowsManager.ShowWindow("WaitingWindow");
    waitingWindow.message.text = Strings.Get("TimeWindow_LoadingAds");
    AdsManager.ShowRewarded();
  }

  void OnRewardedFailed() {
    // Waits for the waiting window to finish hiding and clears the reference before the error
    // dialog is opened.
    waitingWindow.OnHideComplete += (Window win) => {
      waitingWindow = null;
      StartCoroutine(ShowRewardedFailedMessage());
    };
    waitingWindow.Close();
  }

  IEnumerator ShowRewardedFailedMessage() {
    // Defers the dialog by one frame after the waiting window's hide has completed.
    yield return new WaitForEndOfFrame();
    MessageDialog dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog");
    dialog.kind = MessageDialog.Kind.NoInternet;
    dialog.message.text = Strings.Get("TimeWindow_ErrorLoadingAds");
  }

  void OnRewardedShow() {
    waitingWindow.Close();
  }

  /// <summary>
  /// Grants the times as soon as the ad completes; the reward dialog waits for OnRewardedHide.
  /// </summary>
  void OnRewardedFinished() {
    adsFinished = true;
    Profile.timesCount += adsTimesCount;
  }

  /// <summary>
  /// The flag tells a full view from one closed early. Example: watched to the end adds 1 time and
  /// shows the got-times dialog; closed early grants nothing and shows the no-ads dialog.
  /// </summary>
  void OnRewardedHide() {
    if(adsFinished) {
      SendRewardedStatistic();
      adsFinished = false;
      StartCoroutine(ShowGotTimes(adsTimesCount, 0.1f));
    }
    else {
      StartCoroutine(ShowRewardedClosedMessage());
    }
  }

  IEnumerator ShowRewardedClosedMessage() {
    // A real-time wait, so the dialog still opens when the game's time scale is zero.
    yield return new WaitForSecondsRealtime(0.1f);
    MessageDialog dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog");
    dialog.kind = MessageDialog.Kind.NoAds;
    dialog.message.text = Strings.Get("TimeWindow_ErrorViewingAds");
  }

  /// <summary>
  /// Runs from OnInit or directly from Start; removing both init handlers keeps later init events
  /// from calling it again.
  /// </summary>
  void OnPurchaseManagerInit() {
    PurchaseManager.OnInit -= OnPurchaseManagerInit;
    PurchaseManager.OnInitFail -= OnPurchaseManagerInitFail;
    buyButton.SetActive(true);
    disabledBuyButton.SetActive(false);
    priceLabel.text = PurchaseManager.products[productIndex].metadata.localizedPrice.ToString();
    currencyLabel.text = PurchaseManager.products[productIndex].metadata.isoCurrencyCode;
  }

  void OnPurchaseManagerInitFail() {}

  public void OnBuyButtonClick() {
    if(!shown) {
      return;
    }
    SoundManager.PlaySoundFX("tap");
    // Buys by the store-specific id of the product at productIndex; the outcome arrives through
    // OnPurchase or OnPurchaseFail.
    PurchaseManager.BuyProduct(PurchaseManager.products[productIndex].definition.storeSpecificId);
  }

  void OnPurchase(Product product) {
    // Looks up the reward by the purchased product's id rather than productIndex, so the dialog
    // shows the amount of whichever product was bought while this window exists.
    ProductReward reward = PurchaseManager.GetReward(product.definition.storeSpecificId);
    StartCoroutine(ShowGotTimes(reward.value, 0.1f));
  }

  void OnPurchaseFail(Product product) {}

  /// <summary>
  /// Opens the reward dialog after a real-time delay, with count choosing both the number and its
  /// word form.
  /// </summary>
  IEnumerator ShowGotTimes(int count, float delay) {
    yield return new WaitForSecondsRealtime(delay);
    MessageDialog dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog");
    dialog.kind = MessageDialog.Kind.Time;
    string timesStr = MyUtils.GetNumericEnding(count, Strings.Get("GotTime_One"), Strings.Get("GotTime_Two"), Strings.Get("GotTime_Five"));
    dialog.message.text = string.Format(Strings.Get("GotTimes_Message"), count, timesStr);
  }

  public void OnCloseButtonClick() {
    SoundManager.PlaySoundFX("tap");
    Close();
  }

}
