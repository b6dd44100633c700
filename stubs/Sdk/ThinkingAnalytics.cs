// Stands in for the ThinkingAnalytics SDK: each call prints one line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ThinkingAnalytics
{
    /// <summary>
    /// Only NONE and ALL exist in this stub, while the real SDK also has flags for single event
    /// kinds such as app start and app end.
    /// </summary>
    [Flags]
    public enum AUTO_TRACK_EVENTS { NONE = 0, ALL = ~0 }

    public interface IDynamicSuperProperties
    {
        Dictionary<string, object> GetDynamicSuperProperties();
    }

    public class ThinkingAnalyticsAPI
    {
        static void Print(string call, Dictionary<string, object> properties)
        {
            Console.WriteLine("[ThinkingAnalytics] " + call + (properties == null ? "" : " " + string.Join(",", properties.Select(p => p.Key + "=" + p.Value))));
        }

        public static void Track(string eventName, Dictionary<string, object> properties, string appId = "") { Print("Track " + eventName, properties); }

        public static void UserSet(Dictionary<string, object> properties, string appId = "") { Print("UserSet", properties); }

        public static void UserSetOnce(Dictionary<string, object> properties, string appId = "") { Print("UserSetOnce", properties); }

        public static void UserAdd(Dictionary<string, object> properties, string appId = "") { Print("UserAdd", properties); }

        public static void TimeEvent(string eventName, string appId = "") { Print("TimeEvent " + eventName, null); }

        public static void EnableAutoTrack(AUTO_TRACK_EVENTS events, string appId = "") { Print("EnableAutoTrack " + events, null); }

        public static void SetDynamicSuperProperties(IDynamicSuperProperties dynamicSuperProperties, string appId = "") { Print("SetDynamicSuperProperties", null); }
    }
}
