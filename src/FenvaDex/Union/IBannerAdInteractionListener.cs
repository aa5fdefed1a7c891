/*
 * Callbacks for banner ad clicks and shows, each taking one integer argument.
 */
namespace FenvaDex.Union
{
    /// <summary>
    /// banner广告交互回调
    /// </summary>
    public interface IBannerAdInteractionListener
    {

        void OnAdClicked(int var2);

        void OnAdShow(int var2);

    }
}
