/*
 * Reports a banner load as either an error code and message or a BannerAd.
 */
namespace FenvaDex.Union
{
    public interface IBannerAdListener
    {
        void OnError(int code, string message);
        void OnBannerAdLoad(BannerAd ad);
    }
}
