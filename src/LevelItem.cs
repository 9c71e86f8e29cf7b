/*
 * Base list cell for a level: it holds the level profile and index and passes a button click on to
 * OnSelect along with itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LevelItem : MonoBehaviour
{
    public Action<LevelItem> OnSelect;

    public Text title;

    [HideInInspector]
    public LevelProfile level;
    [HideInInspector]
    public int index = -1;

    protected virtual void Start()
    {
        
    }

    public void OnButtonClick()
    {
        if(OnSelect != null)
        {
            OnSelect(this);
        }
    }
}
