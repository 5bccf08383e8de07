// Stand-in for Unity Ads (UnityEngine.Advertisements): ready once initialized; Show finishes on a later frame.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback; }

    public static class Advertisement
    {
        static bool ready;
        static ShowOptions pending;
        static int framesLeft;

        public static bool isShowing { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            ready = true;
            Debug.Log($"Advertisement: initialized (gameId '{gameId}', testMode {testMode})");
        }

        public static bool IsReady(string placementId = null) => ready && !isShowing;

        public static void Show(string placementId, ShowOptions options)
        {
            isShowing = true;
            pending = options ?? new ShowOptions();
            framesLeft = 1;
            Debug.Log($"Advertisement: showing '{placementId}'");
            Host.FrameTick -= Tick;
            Host.FrameTick += Tick;
        }

        static void Tick()
        {
            if (pending == null || framesLeft-- > 0) return;
            var cb = pending.resultCallback;
            pending = null;
            isShowing = false;
            // Always Finished here, with nothing shown; Unity Ads shows the ad and can also report
            // Failed or Skipped.
            cb?.Invoke(ShowResult.Finished);
        }
    }
}
