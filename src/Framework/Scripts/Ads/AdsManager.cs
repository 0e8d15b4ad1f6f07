using System;
using UnityEngine;

namespace Telvano.Ads
{
    // Rewarded videos; no ads network is here, so no video is ever available and a request ends in its failure callback.
    public class AdsManager
    {
        static AdsManager s_instance;

        public static AdsManager Instance
        {
            get { return s_instance ?? (s_instance = new AdsManager()); }
        }

        public void PreloadRewardedVideo()
        {
            Debug.Log("[Ads] no rewarded video to preload");
        }

        public void RewardedVideo(Action onRewarded, Action onClosed, Action onFailed, string placement = null)
        {
            Debug.Log("[Ads] no rewarded video available");
            if (onFailed != null)
                onFailed();
        }
    }
}
