/*
 * Reports a splash ad load as an error, a loaded BUSplashAd, or a timeout.
 */
namespace FenvaDex.Union
{
    public interface ISplashAdListener
    {
        void OnError(int code, string message);

        void OnSplashAdLoad(BUSplashAd ad);

        void OnTimeout();
    }
}
