namespace FenvaDex.Union
{
    /// <summary>
    /// Members are unnumbered, so each value is its position, from Banner at 0 through UNKOWN at 8.
    /// Inserting or reordering shifts every later value.
    /// </summary>
    public enum AdSlotType
    {
        /// <summary>
        /// Banner    (Banner 横幅广告)
        /// </summary>
        Banner,
        /// <summary>
        /// InteractionAd (Interaction 插屏 / 弹窗广告)
        /// </summary>
        InteractionAd,
        /// <summary>
        /// Splash    (Splash 开屏广告)
        /// </summary>
        Splash,
        /// <summary>
        /// CachedSplash (Cached Splash 开屏广告)
        /// </summary>
        CachedSplash,
        /// <summary>
        /// Feed      (Feed 信息流广告)
        /// </summary>
        Feed,
        /// <summary>
        /// RewardVideo (Reward Video 激励视频)   
        /// </summary>
        RewardVideo,
        /// <summary>
        /// FullScreenVideo (fullScreen video, 全屏视频广告)
        /// </summary>
        FullScreenVideo,
        /// <summary>
        /// DrawFeed 沉浸式广告 
        /// </summary>
        DrawFeed,
        /// <summary>
        /// unknow
        /// </summary>
        UNKOWN
    }
}
