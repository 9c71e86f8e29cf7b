/*
 * Shows one record message text and destroys its own object once OnAnimationComplete is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordMessage : MonoBehaviour
{
    public Text message;

    private void Start()
    {
        
    }

    public void OnAnimationComplete()
    {
        Destroy(gameObject);
    }
}
