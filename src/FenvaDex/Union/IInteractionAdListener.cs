namespace FenvaDex.Union
{
    /// <summary>
    /// 插屏广告回调
    /// </summary>
    public interface IInteractionAdListener
    {
        /// <summary>
        /// 请求广告失败的回调
        /// </summary>
        void OnError(int code, string message);


        /// <summary>
        /// 请求广告成功回调
        /// </summary>
        void OnInteractionAdLoad(InteractionAd ad);

    }
}
