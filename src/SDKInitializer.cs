/*
 * Starts the AppsFlyer and Facebook SDKs when the object starts. Once Facebook reports
 * initialization, it sends launch analytics through AppEventManager. On a player's first play, it
 * also starts a coroutine that reports elapsed session time every five seconds for as long as this
 * component stays alive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class SDKInitializer : MonoBehaviour
{
    private void Start()
    {
        AppsFlyerInit();
        FacebookSDKInit();
    }

    private void AppsFlyerInit()
    {
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
    }

    private void FacebookSDKInit()
    {
        // Initialize the Facebook SDK
        FB.Init(OnInitComplete, OnHideUnity);
        Debug.Log("FB.Init() called with " + FB.AppId);
    }

    private void OnInitComplete()
    {
        Debug.Log("Success - Check log for details");

        // Session-time reporting starts only when IsFirstPlay is true, while the funnel event
        // below is sent on every launch.
        if(AppEventManager.IsFirstPlay())
        {
            StartCoroutine(CoSendAppEvent());
        }

        AppEventManager.AppEvent_INITIAL_LAUNCH_FUNNEL("00. App Launched");
    }

    /// <summary>
    /// Passed to FB.Init as the hide callback; it does nothing.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
    }


    IEnumerator CoSendAppEvent()
    {
        int time = 0;

        while (true)
        {
            AppEventManager.AppEvent_FIRST_SESSION_TIME(time);
            yield return new WaitForSeconds(5.0f);
            // Reports 0, 5, 10 and so on. The counter moves after each wait, so the first report,
            // 0, is sent immediately.
            time += 5;

        }
    }

}
