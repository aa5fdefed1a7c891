using System.Collections.Generic;

namespace FenvaDex.Union
{
    /// <summary>
    /// 沉浸式广告回调接口。
    /// </summary>
    public interface IDrawFeedAdListener
    {
        //加载失败
        void OnError(int code, string message);
        //加载广告成功
        void OnDrawFeedAdLoad(IList<DrawFeedAd> ads);
    }
}
