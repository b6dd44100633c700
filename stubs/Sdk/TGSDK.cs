// Stands in for the Together TGSDK ad SDK: an ad is always ready and every view finishes.
using System;

namespace Together
{
    public static class TGSDK
    {
        public static Action<string> AwardVideoLoadedCallback;
        public static Action<string, string> AdShowSuccessCallback;
        public static Action<string, string, string> AdShowFailedCallback;
        public static Action<string, string> AdClickCallback;
        public static Action<string, string, bool> AdCloseCallback;

        const string Network = "stand-in";

        public static void SetDebugModel(bool debug) { }

        public static void Initialize(string appId) { }

        public static void PreloadAd() { }

        public static bool CouldShowAd(string sceneId) { return true; }

        public static void ShowAd(string sceneId)
        {
            UnityEngine.EngineLoop.Post(() =>
            {
                if (AdShowSuccessCallback != null) AdShowSuccessCallback(sceneId, Network);
            });
            UnityEngine.EngineLoop.Post(() =>
            {
                if (AdCloseCallback != null) AdCloseCallback(sceneId, Network, true);
            });
        }

        /// <summary>
        /// Here the counter name and JSON are only written to the console and nothing is reported,
        /// unlike the SDK, which sends the counter.
        /// </summary>
        public static void SendCounter(string name, string json) { Console.WriteLine("[TGSDK] Counter " + name + " " + json); }
    }
}
