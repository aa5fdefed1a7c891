namespace FenvaDex.Union
{
    /// <summary>
    /// 广告加载类型
    /// </summary>
    public enum AdLoadType
    {
        /// <summary>
        /// 未知类型广告
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// 预加载广告
        /// </summary>
        PreLoad = 1,
        /// <summary>
        /// 再次加载广告
        /// </summary>
        Load = 3
    }
}
