/*
 * Runs the ad and purchase buttons for one consumable type, chosen by the product field, which
 * sets a string-key prefix and an index into PurchaseManager's product and reward lists. Unlike
 * SkipWindow, it subscribes to ad events only when its ad button is clicked and to purchase events
 * only when its buy button is clicked, and it removes them when that flow ends. A panel therefore
 * listens only while a request it started is still in progress. A successful ad credits the
 * matching Profile counter directly, and a successful purchase shows a dialog for the product's
 * reward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class StoreProductPanel : MonoBehaviour
{
    public Text adsButtonLabel;

    public GameObject buyButton;
    public Text buyButtonLabel;
    public Text priceLabel;
    public Text currencyLabel;
    public GameObject disabledBuyButton;
    public Text disabledBuyButtonLabel;

    [Space]
    public ProductType product;
    private string productName;
    private int productIndex;

    /// <summary>
    /// Units granted per completed rewarded ad.
    /// </summary>
    private int adsProductCount = 1;
    private bool adsFinished = false;

    private WaitingWindow waitingWindow;

    public enum ProductType
    {
        Skips,
        Hints,
        Times
    }

    private void Start()
    {
        // The name becomes a string-key prefix and the index selects the store product. For
        // example, Hints gives "Hint" and 1, so the ad label reads "HintWindow_GetHints".
        switch (product)
        {
            case ProductType.Skips:

                productName = "Skip";
                productIndex = 0;

            break;

            case ProductType.Hints:

                productName = "Hint";
                productIndex = 1;

            break;

            case ProductType.Times:

                productName = "Time";
                productIndex = 2;

            break;
        }

        string ending;

        // Word-form keys are built as "Use" + name + suffix, such as "UseSkip_Two".
        ending = MyUtils.GetNumericEnding(adsProductCount, Strings.Get("Use" + productName + "_One"), Strings.Get("Use" + productName + "_Two"), Strings.Get("Use" + productName + "_Five"));

        adsButtonLabel.text = string.Format(Strings.Get(productName + "Window_Get" + productName + "s"), adsProductCount, ending);

        ending = MyUtils.GetNumericEnding(PurchaseManager.consumableRewards[productIndex].value, Strings.Get("Use" + productName + "_One"), Strings.Get("Use" + productName + "_Two"), Strings.Get("Use" + productName + "_Five"));


        buyButtonLabel.text = string.Format(Strings.Get(productName + "Window_Buy" + productName + "s"), PurchaseManager.consumableRewards[productIndex].value, ending);

        disabledBuyButtonLabel.text = buyButtonLabel.text;

        // Same gating as in SkipWindow: the buy button stays disabled until the manager is
        // initialized, and an init failure leaves it disabled.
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
    }

    private void OnDestroy()
    {
        // Cleanup covers both flows in case the panel is destroyed while an ad or purchase is
        // still pending.
        RemoveAdsListeners();

        PurchaseManager.OnInit -= OnPurchaseManagerInit;
        PurchaseManager.OnInitFail -= OnPurchaseManagerInitFail;

        RemovePurchaseListeners();
    }

    private void SendRewardedStatistic()
    {
        Fabric.Answers.Answers.LogCustom("Show " + productName + " Rewarded", null);

        FBManager.LogAdViewed();
    }

    private void AddAdsListeners()
    {
        AdsManager.OnRewardedFailed += OnRewardedFailed;
        AdsManager.OnRewardedShow += OnRewardedShow;
        AdsManager.OnRewardedFinished += OnRewardedFinished;
        AdsManager.OnRewardedHide += OnRewardedHide;
    }

    private void RemoveAdsListeners()
    {
        AdsManager.OnRewardedFailed -= OnRewardedFailed;
        AdsManager.OnRewardedShow -= OnRewardedShow;
        AdsManager.OnRewardedFinished -= OnRewardedFinished;
        AdsManager.OnRewardedHide -= OnRewardedHide;
    }

    public void OnAdsButtonClick()
    {
        SoundManager.PlaySoundFX("tap");

        // Listeners are attached per click and removed again in OnRewardedFailed or
        // OnRewardedHide.
        AddAdsListeners();

        waitingWindow = (WaitingWindow)WindowsManager.ShowWindow("WaitingWindow", false);
        waitingWindow.message.text = Strings.Get(productName + "Window_LoadingAds");
        AdsManager.ShowRewarded();
    }

    private void OnRewardedFailed()
    {
        // The listeners come off first so that no later ad event reaches this panel. The waiting
        // window is then closed before the error is shown.
        RemoveAdsListeners();

        waitingWindow.OnHideComplete += (Window win) =>
        {
            waitingWindow = null;

            StartCoroutine(ShowRewardedFailedMessage());
        };

        waitingWindow.Close();
    }

    IEnumerator ShowRewardedFailedMessage()
    {
        // This repeats the removal done in OnRewardedFailed; removing handlers that are already
        // gone is a no-op.
        RemoveAdsListeners();

        yield return new WaitForEndOfFrame();

        MessageDialog dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog", false);
        dialog.kind = MessageDialog.Kind.NoInternet;
        dialog.message.text = Strings.Get(productName + "Window_ErrorLoadingAds");
    }

    private void OnRewardedShow()
    {
        waitingWindow.Close();
    }

    private void OnRewardedFinished()
    {
        // Credits the counter that matches the panel's type; the flag tells OnRewardedHide to show
        // the success dialog.
        adsFinished = true;

        switch (product)
        {
            case ProductType.Skips:

                Profile.skipsCount += adsProductCount;

            break;

            case ProductType.Hints:

                Profile.hintsCount += adsProductCount;

                break;

            case ProductType.Times:

                Profile.timesCount += adsProductCount;

            break;
        }
                
    }

    private void OnRewardedHide()
    {
        // Hiding ends the ad flow either way, so this panel stops listening before it picks the
        // follow-up dialog.
        RemoveAdsListeners();

        if (adsFinished)
        {
            SendRewardedStatistic();

            adsFinished = false;

            StartCoroutine(ShowGotProducts(adsProductCount, 0.1f));
        }
        else
        {
            StartCoroutine(ShowRewardedClosedMessage());
        }
    }

    IEnumerator ShowRewardedClosedMessage()
    {
        yield return new WaitForSecondsRealtime(0.1f);

        MessageDialog dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog", false);
        dialog.kind = MessageDialog.Kind.NoAds; ;
        dialog.message.text = Strings.Get(productName + "Window_ErrorViewingAds");
    }

    private void AddPurchaseListeners()
    {
        PurchaseManager.OnPurchase += OnPurchase;
        PurchaseManager.OnPurchaseFail += OnPurchaseFail;
    }

    private void RemovePurchaseListeners()
    {
        PurchaseManager.OnPurchase -= OnPurchase;
        PurchaseManager.OnPurchaseFail -= OnPurchaseFail;
    }

    private void OnPurchaseManagerInit()
    {
        PurchaseManager.OnInit -= OnPurchaseManagerInit;
        PurchaseManager.OnInitFail -= OnPurchaseManagerInitFail;

        buyButton.SetActive(true);
        disabledBuyButton.SetActive(false);

        priceLabel.text = PurchaseManager.products[productIndex].metadata.localizedPrice.ToString();
        currencyLabel.text = PurchaseManager.products[productIndex].metadata.isoCurrencyCode;
    }

    private void OnPurchaseManagerInitFail()
    {
    }

    public void OnBuyButtonClick()
    {
        SoundManager.PlaySoundFX("tap");

        // Removing before adding guarantees a single subscription even if the button is clicked
        // twice before the purchase resolves.
        RemovePurchaseListeners();
        AddPurchaseListeners();

        PurchaseManager.BuyProduct(PurchaseManager.products[productIndex].definition.storeSpecificId);
    }

    private void OnPurchase(Product purchasedProduct)
    {
        // The panel stops listening on any purchase result, but shows the reward only when the
        // store id matches its own product.
        RemovePurchaseListeners();

        if (purchasedProduct.definition.storeSpecificId == PurchaseManager.products[productIndex].definition.storeSpecificId)
        {
            ProductReward reward = PurchaseManager.GetReward(purchasedProduct.definition.storeSpecificId);

            StartCoroutine(ShowGotProducts(reward.value, 0.1f));
        }
    }

    private void OnPurchaseFail(Product product)
    {
        RemovePurchaseListeners();
    }

    IEnumerator ShowGotProducts(int count, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);

        MessageDialog dialog = (MessageDialog)WindowsManager.ShowWindow("MessageDialog", false);
        // The product name is parsed into a dialog kind, so MessageDialog.Kind needs members named
        // "Skip", "Hint" and "Time"; Enum.Parse throws for a name it doesn't find.
        dialog.kind = (MessageDialog.Kind)System.Enum.Parse(typeof(MessageDialog.Kind), productName);
        string countStr = MyUtils.GetNumericEnding(count, Strings.Get("Got" + productName + "_One"), Strings.Get("Got" + productName + "_Two"), Strings.Get("Got" + productName + "_Five"));
        dialog.message.text = string.Format(Strings.Get("Got" + productName + "s_Message"), count, countStr);
    }

}
