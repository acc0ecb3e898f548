// Stand-in for the AppsFlyer SDK's AppsFlyer class (plain: events are written to the log).
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Debug.Log("AppsFlyer event: " + eventName);
    }
}
