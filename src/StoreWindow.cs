/*
 * Shows the player's skip, hint and time balances, each in its own text. Profile change events
 * keep the texts current: Start subscribes and calls each handler once for the initial values, and
 * OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreWindow : WideWindow
{
    [Space]
    public Text skipsDdescription;
    public Text hintsDdescription;
    public Text timesDdescription;

    protected override void Start()
    {
        base.Start();

        Profile.OnSkipsCountChange += OnSkipsCountChange;
        Profile.OnHintsCountChange += OnHintsCountChange;
        Profile.OnTimesCountChange += OnTimesCountChange;

        OnSkipsCountChange();
        OnHintsCountChange();
        OnTimesCountChange();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Profile.OnSkipsCountChange -= OnSkipsCountChange;
        Profile.OnHintsCountChange -= OnHintsCountChange;
        Profile.OnTimesCountChange -= OnTimesCountChange;
    }

    private void OnSkipsCountChange()
    {
        UpdateDescription (skipsDdescription, "Skip", Profile.skipsCount);
    }

    private void OnHintsCountChange()
    {
        UpdateDescription(hintsDdescription, "Hint", Profile.hintsCount);
    }

    private void OnTimesCountChange()
    {
        UpdateDescription(timesDdescription, "Time", Profile.timesCount);
    }

    private void UpdateDescription(Text description, string productName, int productCount)
    {
        string countMessage = string.Empty;
        // Keys are built from the product name. For example, "Hint" with 1 gives
        // "HintWindow_HintsCount_One", appended to "StoreWindow_HintsDescription".
        string ending = MyUtils.GetNumericEnding(productCount, Strings.Get(productName + "_One"), Strings.Get(productName + "_Two"), Strings.Get(productName + "_Five"));

        // A zero balance uses a fixed string with no count or word form in it.
        if (productCount == 0)
            countMessage = Strings.Get(productName + "Window_" + productName + "sCount_Zero");
        else if (productCount == 1)
            countMessage = string.Format(Strings.Get(productName + "Window_" + productName + "sCount_One"), productCount, ending);
        else
            countMessage = string.Format(Strings.Get(productName + "Window_" + productName + "sCount_Many"), productCount, ending);

        description.text = Strings.Get("StoreWindow_" + productName + "sDescription") + countMessage;
    }

    public void OnCloseButtonClick()
    {
        SoundManager.PlaySoundFX("tap");
        Close();
    }

}
