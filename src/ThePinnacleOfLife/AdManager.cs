using FenvaDex.Union;
using UnityEngine;

namespace ThePinnacleOfLife
{
    /// <summary>
    /// Plays the SDK's reward video: onReward when the reward is given, onFail on an error,
    /// onCancel when the video is closed without the reward.
    /// </summary>
    public class AdManager
    {
        private static AdManager s_Instance;

        public static AdManager Instance => s_Instance ?? (s_Instance = new AdManager());

        public void PlayAD(System.Action onReward, System.Action onFail, System.Action onCancel)
        {
            bool rewarded = false;
            RewardVideoAd.Show(() =>
            {
                rewarded = true;
                onReward?.Invoke();
            }, () =>
            {
                if (!rewarded)
                    onCancel?.Invoke();
            }, (code, message) =>
            {
                Debug.LogError(string.Format("reward video failed: {0} {1}", code, message));
                onFail?.Invoke();
            });
        }
    }
}
