/*
 * Spawns messages by cloning a hidden template under the same parent and setting the clone's text.
 * Finish messages pick a numbered localized key through a shared Randomizer, while record messages
 * use one fixed key.
 */
using UnityEngine;

public class RecordMessages : MonoBehaviour
{
    public GameObject sourceMessage;

    /// <summary>
    /// Because it is static, the randomizer and its sequence persist across instances; Start
    /// creates it only once.
    /// </summary>
    public static Randomizer messageRandomizer;

    private void Start()
    {
        sourceMessage.SetActive(false);
        if (messageRandomizer == null)
        {
            messageRandomizer = new Randomizer(40, -1);
        }
    }

    private void ShowMessage(string text)
    {
        GameObject newMessageObject = Instantiate(sourceMessage);
        // Passing worldPositionStays as false keeps the template's local layout for the copy.
        newMessageObject.transform.SetParent(sourceMessage.transform.parent, false);
        newMessageObject.SetActive(true);
        RecordMessage message = newMessageObject.GetComponent<RecordMessage>();
        message.message.text = text;
    }

    public void ShowFinishMessage()
    {
        string textKey = "Level_FinishMessage" + messageRandomizer.GetNextIndex();
        ShowMessage(Strings.Get(textKey));
    }

    public void ShowRecordMessage()
    {
        ShowMessage(Strings.Get("Level_RecordMessage"));
    }
}
