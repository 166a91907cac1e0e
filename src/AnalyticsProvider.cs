/*
 * Sends game events to Unity Analytics, Fabric Answers and GameAnalytics, turning flat key/value
 * argument lists into dictionaries. Level start, level end and custom events go to all three
 * services. Resource flows go only to GameAnalytics. Most calls sit in try blocks whose exceptions
 * are recorded to Crashlytics instead of propagating. Unity Analytics results other than Ok,
 * NotInitialized or UnsupportedPlatform are recorded there too. UniqueEvent uses PlayerPrefs keys
 * so that each event name and id pair is sent once while its key exists.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Collections.Generic;
using Fabric.Answers;
using GameAnalyticsSDK;

public class AnalyticsProvider
{
    /// <summary>
    /// Prefix for the PlayerPrefs keys written by UniqueEvent.
    /// </summary>
    public static readonly string ksPlayerPrefsPrefix = "analytics.";

    public enum ResourceFlowType { Source = 1, Sink = 2 }

    /// <summary>
    /// Reads parameters as alternating key and value items, so {"a", 1, "b", 2} gives a→1 and b→2.
    /// A trailing unpaired item is dropped, and a pair with a null key or value is skipped. A
    /// repeated key keeps its last value. Null or empty input returns null, not an empty
    /// dictionary.
    /// </summary>
    private static Dictionary<string, object> CreateParamsDict(object[] parameters)
    {
        Dictionary<string, object> result = null;
        if (parameters != null && parameters.Length > 0)
        {
            result = new Dictionary<string, object>();
            for (int i = 1; i < parameters.Length; i += 2)
            {
                if (parameters[i - 1] != null && parameters[i] != null)
                {
                    string key = parameters[i - 1].ToString();
                    result[key] = parameters[i];
                }
            }
        }
        return result;
    }

    public static void LogResourceEvent(ResourceFlowType flowType, string currency, int amount, string itemType, string itemId)
    {
        try
        {
            var gaFlowType = (flowType == ResourceFlowType.Source) ? GAResourceFlowType.Source : GAResourceFlowType.Sink;
            // Colons in the item id become dots before reaching GameAnalytics, so "gem:red" is
            // sent as "gem.red".
            var normalItemId = itemId.Replace(':', '.');
            GameAnalytics.NewResourceEvent(gaFlowType, currency, amount, itemType, normalItemId);
        }
        catch (Exception ex) {
            Fabric.Crashlytics.Crashlytics.RecordCustomException("LogResourceEvent", ex.Message, ex.StackTrace);
        }
    }

    public static void LogGameStart(string level, params object[] parameters)
    {
        try {
            Dictionary<string,object> args = CreateParamsDict(parameters);
            LogGameStartWithArgs(level, args);
        }
        catch (Exception ex) {
            Fabric.Crashlytics.Crashlytics.RecordCustomException("LogGameStart", ex.Message, ex.StackTrace);
        }
    }

    public static void LogGameStartWithArgs(string level, Dictionary<string, object> args)
    {
        try
        {
            Answers.LogLevelStart(level, args);

            // Answers receives args before "level" is added. When args is null a new dictionary is
            // made so the Unity event still carries the level. When it is not null, the caller's
            // own dictionary gains the entry.
            if (args == null) args = new Dictionary<string, object>();
            args["level"] = level;
            AnalyticsResult result = Analytics.CustomEvent("game.start", args);
            HandleResult(result);

            GameAnalytics.NewDesignEvent("game:start");
        }
        catch (Exception ex)
        {
            Fabric.Crashlytics.Crashlytics.RecordCustomException("LogGameStart", ex.Message, ex.StackTrace);
        }
    }

    public static void LogGameEnd(string level, double score, bool success, params object[] parameters)
    {
        try
        {
            Dictionary<string, object> args = CreateParamsDict(parameters);
            LogGameEndWithArgs(level, score, success, args);
        }
        catch (Exception ex)
        {
            Fabric.Crashlytics.Crashlytics.RecordCustomException("LogGameEnd", ex.Message, ex.StackTrace);
        }
    }

    public static void LogGameEndWithArgs(string level, double score, bool success, Dictionary<string, object> args)
    {
        try
        {
            Answers.LogLevelEnd(level, score, success, args);

            // As for game start, the caller's dictionary, if given, is changed in place to gain
            // "level" and "success".
            if (args == null) args = new Dictionary<string, object>();
            args["level"] = level;
            args["success"] = success;
            AnalyticsResult result = Analytics.CustomEvent("game.end", args);
            HandleResult(result);

            GameAnalytics.NewDesignEvent("game:end");
        }
        catch (Exception ex)
        {
            Fabric.Crashlytics.Crashlytics.RecordCustomException("LogGameEnd", ex.Message, ex.StackTrace);
        }
    }

    public static void CustomEvent(string eventId, params object[] parameters)
    {
        Dictionary<string, object> args = CreateParamsDict(parameters);
        CustomEventWithArguments(eventId, args);
    }

    public static void UniqueEvent(string eventName, string id)
    {
        // A key such as "analytics.tutorial:3" marks the pair as sent. Later calls return early
        // while the key exists, and the key is written only after the event is sent.
        var prefsKey = ksPlayerPrefsPrefix + eventName + ":" + id;
        if (PlayerPrefs.HasKey(prefsKey)) return;

        CustomEvent(eventName, "id", id);
        PlayerPrefs.SetInt(prefsKey, 1);
    }

    public static void CustomEventWithArguments(string eventId, Dictionary<string, object> args)
    {
        try
        {
            AnalyticsResult result;
            // Null args selects the overload that takes no parameters.
            if (args != null) result = Analytics.CustomEvent(eventId, args);
            else result = Analytics.CustomEvent(eventId);

            HandleResult(result);
            Answers.LogCustom(eventId, args);
            // Dots in the event id become colons for the GameAnalytics design event, so
            // "shop.open" is sent as "shop:open".
            GameAnalytics.NewDesignEvent(eventId.Replace('.', ':'));
        }
        catch (Exception ex)
        {
            Fabric.Crashlytics.Crashlytics.RecordCustomException("CustomEventWithArguments", ex.Message, ex.StackTrace);
        }
    }

    private static void HandleResult(AnalyticsResult result)
    {
        // NotInitialized and UnsupportedPlatform are not recorded. Any other non-Ok result is
        // recorded with the current stack trace.
        if (result != AnalyticsResult.Ok && result != AnalyticsResult.NotInitialized && result != AnalyticsResult.UnsupportedPlatform)
        {
            Fabric.Crashlytics.Crashlytics.RecordCustomException("AnalyticsResult", result.ToString(), new System.Diagnostics.StackTrace());
        }
    }
}
