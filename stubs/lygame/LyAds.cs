// Stand-in for the publisher SDK (lygame): LyAds and its two callbacks. Test knobs hasVideo and closeEarly.
using UnityEngine;

namespace lygame
{
    public delegate void OpenAdResultCallback(bool isSuccess);

    public delegate void OnAdCloseCallback(bool isReward);

    public static class LyAds
    {
        // Test knob: false means no video is available (isAdReady false, the open fails).
        public static bool hasVideo = true;

        // Test knob: true means the viewer closes the video before the end (no reward).
        public static bool closeEarly = false;

        public static bool isAdReady(string id)
        {
            return hasVideo;
        }

        // An interstitial or banner: shown and gone.
        public static void openAd(string id)
        {
            Debug.Log("[ad] " + id);
        }

        // A video: resultCb(true) then closeCb(rewarded) when there is one; resultCb(false) only when there is none.
        public static void openAd(string id, OpenAdResultCallback resultCb, OnAdCloseCallback closeCb)
        {
            Debug.Log("[ad] video " + id + (hasVideo ? (closeEarly ? " (closed early)" : " (watched)") : " (none)"));
            if (!hasVideo)
            {
                resultCb(false);
                return;
            }
            resultCb(true);
            closeCb(!closeEarly);
        }
    }
}
