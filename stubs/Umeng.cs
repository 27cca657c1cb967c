// Stand-in for the Umeng analytics SDK: prints each event and level it is sent.
using UnityEngine;

namespace Umeng
{
    /// <summary>
    /// Only logs; Umeng's real SDK sends the events to its service.
    /// </summary>
    public static class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) => Debug.Log("[Umeng] start " + appKey + " " + channelId);
        public static void Event(string eventId) => Debug.Log("[Umeng] Event " + eventId);
        public static void Event(string eventId, string label) => Debug.Log("[Umeng] Event " + eventId + " " + label);
    }

    public static class GA
    {
        public static void StartLevel(string level) => Debug.Log("[Umeng] StartLevel " + level);
        public static void FinishLevel(string level) => Debug.Log("[Umeng] FinishLevel " + level);
        public static void FailLevel(string level) => Debug.Log("[Umeng] FailLevel " + level);
    }
}
