// Stand-in for the rewarded-ad service behind GoogleMobileAdsManager: no ad is ever ready.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdService
{
    public static class RewardedAds
    {
        public static readonly List<string> Log = new List<string>();

        public static void Initialize()
        {
            Log.Add("Initialize");
        }

        public static bool IsReady()
        {
            return false;
        }

        // Answers false (no reward) on the frame loop.
        public static void Show(Action<bool> onClosed)
        {
            Log.Add("Show");
            Engine.Post(() => onClosed?.Invoke(false));
        }
    }
}
