namespace FenvaDex.Union
{
    /// <summary>
    /// DownloadType 下载弹框类型
    /// DownloadTypeNoPopup 不弹窗，默认样式下载
    /// DownloadTypePopup 强制弹窗提示
    /// </summary>
    public enum DownloadType
    {
        /// <summary>
        /// Values are implicit, so DownloadTypeNoPopup is 0 and is also default(DownloadType).
        /// </summary>
        DownloadTypeNoPopup,
        DownloadTypePopup
    }
}
