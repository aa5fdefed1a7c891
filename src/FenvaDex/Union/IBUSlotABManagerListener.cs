namespace FenvaDex.Union
{
    /// <summary>
    /// A failed load gives no call, so do not wait for one call per slot id.
    /// </summary>
    public interface IBUSlotABManagerListener
    {
        /// <summary>
        /// 多id播放策略，给每个id加载成功之后的回调
        /// 加载失败不会进行回调
        /// </summary>
        /// <param name="slotId">多id播放策略，播出广告的slotId</param>
        /// <param name="type">多id播放策略，播出广告的类型</param>
        /// <param name="errorCode">错误码</param>
        /// <param name="errorMsg">错误信息</param>
        void onComplete(string slotId, AdSlotType type, int errorCode, string errorMsg);
    }
}
