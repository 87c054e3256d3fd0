// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service that cannot be reached here: an
// ad is ready once the SDK is initialised, plays for adSeconds of real time and then reports Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        const double adSeconds = 3;
        internal static bool initialized;
        internal static ShowOptions playing;
        static double left;

        public static bool isShowing => playing != null;

        public static void Initialize(string gameId, bool testMode) => initialized = true;

        public static bool IsReady(string placementId) => initialized;

        public static void Show(string placementId, ShowOptions options)
        {
            playing = options;
            left = adSeconds;
        }

        // Called by Engine.Frame with the frame's unscaled seconds.
        internal static void play(double seconds)
        {
            if (playing == null || (left -= seconds) > 1e-6)
            {
                return;
            }
            var done = playing;
            playing = null;
            done.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
