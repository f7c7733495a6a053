// Stand-in for the Facebook SDK's analytics (Facebook.Unity), not the real SDK: no service is reached;
// initialisation succeeds at once and each app event is written to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity;

public static class FB
{
    public static bool IsInitialized { get; internal set; }

    public static void Init(Action onInitComplete)
    {
        IsInitialized = true;
        onInitComplete();
    }

    public static void ActivateApp() { }

    public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
        Debug.Log($"FB event {logEvent}" + (parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => $"{p.Key}: {p.Value}")) + "}"));
}
