/*
 * Forwards a named custom event to Unity Analytics; any exception is caught and only its message
 * logged, never rethrown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public static class AnalyticsFacade
{
    public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
    {
        try
        {
            Analytics.CustomEvent(customEventName, eventData);
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }
}
