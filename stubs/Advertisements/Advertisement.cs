/*
 * Stand-in for an ad service (the shape of Unity Ads' Advertisement API), written for this
 * project's scripts; not the SDK's code. No network: once initialized every placement is ready,
 * and showing an ad completes at once with ShowResult (Finished by default) and records the
 * placement in Shown. The host may set Available = false (no ad ready; Show fails) or
 * ShowResult = Skipped.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Host setting: whether ads are ready once initialized.</summary>
        public static bool Available = true;

        /// <summary>Host setting: how a shown ad ends.</summary>
        public static ShowResult ShowResult = ShowResult.Finished;

        /// <summary>Every placement shown, in order.</summary>
        public static readonly List<string> Shown = new List<string>();

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            isInitialized = true;
        }

        public static bool IsReady(string placementId = null) { return isInitialized && Available; }

        public static void Show(string placementId = null, ShowOptions options = null)
        {
            var result = ShowResult.Failed;
            if (IsReady(placementId))
            {
                Shown.Add(placementId);
                result = ShowResult;
            }
            else
            {
                Debug.LogWarning("Advertisement: placement " + placementId + " is not ready");
            }
            options?.resultCallback?.Invoke(result);
        }
    }
}
