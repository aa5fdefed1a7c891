// Stand-in for the ad SDK (FenvaDex.Union): the ad classes that the listener interfaces name, and
// the reward video. No ad is shown; the video reports finished with its reward, unless a test's
// own call sets the next outcome to an error or a close without reward.
using System;

namespace FenvaDex.Union
{
    public class BannerAd { }
    public class DrawFeedAd { }
    public class ExpressAd { }
    public class FeedAd { }
    public class InteractionAd { }
    public class NativeAd { }
    public class BUSplashAd { }

    public enum RewardVideoOutcome
    {
        Rewarded,
        ClosedEarly,
        Error,
    }

    public static class RewardVideoAd
    {
        /// <summary>The outcome of the next video only; it falls back to Rewarded after one play.</summary>
        public static RewardVideoOutcome NextOutcome { get; set; } = RewardVideoOutcome.Rewarded;

        public static int PlayCount { get; private set; }

        public static void Show(Action onRewardVerify, Action onClose, Action<int, string> onError)
        {
            RewardVideoOutcome outcome = NextOutcome;
            NextOutcome = RewardVideoOutcome.Rewarded;
            PlayCount++;
            if (outcome == RewardVideoOutcome.Error)
            {
                onError?.Invoke(-1, "no ad");
                return;
            }
            if (outcome == RewardVideoOutcome.Rewarded) onRewardVerify?.Invoke();
            onClose?.Invoke();
        }
    }
}
