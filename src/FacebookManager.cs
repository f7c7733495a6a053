/*
 * Wraps the Facebook SDK. Init activates the app and sends the version event once the SDK is
 * ready. LogEvent forwards events only after initialization and silently drops any sent earlier.
 */
using System.Collections.Generic;
using Facebook.Unity;

public static class FacebookManager
{
    public static void Init()
    {
        FB.Init(delegate
        {
            FB.ActivateApp();
            if (FB.IsInitialized)
            {
             AnalyticsManager.LoginWithVersion();
            }
        });
    }

    public static void LogEvent
    (
        string logEvent,
        Dictionary<string, object> parameters = null,
        float? valueToSum = null
    )
    {
        if (FB.IsInitialized)
        {
            FB.LogAppEvent(logEvent, valueToSum, parameters);
        }
    }
}
