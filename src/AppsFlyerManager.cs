/*
 * Sets the AppsFlyer dev key and app ID, then starts tracking with a callback object name.
 */
using UnityEngine;

public class AppsFlyerManager : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID ("YOUR_APP_ID");
		AppsFlyer.init ("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
	}
}
