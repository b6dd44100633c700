// Stands in for the Umeng analytics SDK: each call prints one line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Umeng
{
    public class Analytics
    {
        public static void Event(string eventId) { Console.WriteLine("[Umeng] Event " + eventId); }

        public static void Event(string eventId, string label) { Console.WriteLine("[Umeng] Event " + eventId + " " + label); }

        public static void Event(string eventId, Dictionary<string, string> attributes)
        {
            Console.WriteLine("[Umeng] Event " + eventId + " " + string.Join(",", attributes.Select(p => p.Key + "=" + p.Value)));
        }
    }

    public class GA : Analytics
    {
        public static void StartLevel(string level) { Console.WriteLine("[Umeng] StartLevel " + level); }

        public static void FinishLevel(string level) { Console.WriteLine("[Umeng] FinishLevel " + level); }

        public static void FailLevel(string level) { Console.WriteLine("[Umeng] FailLevel " + level); }

        public static void SetUserLevel(int level) { Console.WriteLine("[Umeng] SetUserLevel " + level); }
    }
}
