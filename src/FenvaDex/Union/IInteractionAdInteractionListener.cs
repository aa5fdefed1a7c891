namespace FenvaDex.Union
{
    /// <summary>
    /// 插屏广告行为的回调
    /// </summary>
    public interface IInteractionAdInteractionListener
    {

        /// <summary>
        /// 广告被点击后的回调
        /// </summary>
        void OnAdClicked();

        /// <summary>
        /// 广告已显示的回调
        /// </summary>
        void OnAdShow();

        /// <summary>
        /// 广告关闭后的回调
        /// </summary>
        void OnAdDismiss();

        /// <summary>
        ///  用户点击了不感兴趣
        /// </summary>
        void onAdRemoved();

    }
}
