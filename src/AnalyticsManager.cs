/*
 * Builds a parameter dictionary for each game event and passes it to FacebookManager.LogEvent.
 * Each event is named by passing an enum member name through SplitCamelCase. LoginWithVersion is
 * called from FacebookManager's init callback. The level and ad events come from game code and are
 * dropped while the SDK is not initialized.
 */
using System.Collections.Generic;

/// <summary>
/// Отвечает за отправку событий в сервис аналитики.
/// </summary>
public static class AnalyticsManager
{
    /// <summary>
    /// Кастомный тип для логируемого события игры.
    /// </summary>
    public enum CustomEventType
    {
        LevelStarted,
        LevelFinished,
        AdWatched
    }
    
    public enum CustomUserSegments
    {
        Version
    }
    
    public static void LoginWithVersion()
    {
        // Pairs the app version with LevelController's testing flag, so events from testing builds
        // can be told apart from release data.
        var defaultParameters = new Dictionary<string, object>
        {
            {"Version", UnityEngine.Application.version},
            {"Develop Version", Container.Get<LevelController>().IsTestingVersion}
        };
        
        FacebookManager.LogEvent
        (
            CustomUserSegments.Version.ToString().SplitCamelCase(),
            defaultParameters
        );
    }

    public static void LevelStarted(int levelNumber)
    {
        var defaultParameters = new Dictionary<string, object>
        {
            {"Level", levelNumber}
        };

        FacebookManager.LogEvent
        (
            CustomEventType.LevelStarted.ToString().SplitCamelCase(),
            defaultParameters
        );
    }

    /// <summary>
    /// Attempts and the success flag are passed through exactly as given; nothing is counted or
    /// checked here.
    /// </summary>
    public static void LevelFinished(int levelNumber, int attempts, bool isSuccess)
    {
        var defaultParameters = new Dictionary<string, object>
        {
            {"Level", levelNumber},
            {"Attempts", attempts},
            {"Success", isSuccess}
        };
        
        FacebookManager.LogEvent
        (
            CustomEventType.LevelFinished.ToString().SplitCamelCase(),
            defaultParameters
        );
    }

    public static void AdWatched()
    {
        // Carries no parameters, only the event name.
        FacebookManager.LogEvent
        (
            CustomEventType.AdWatched.ToString().SplitCamelCase()
        );
    }
}
