using System.Collections.Generic;

namespace FenvaDex.Union
{
    /// <summary>
    /// Unlike the feed and draw feed listeners, this one receives a concrete List rather than an
    /// IList.
    /// </summary>
    public interface IExpressAdListener
    {
        void OnError(int code, string message);

        //This function will be called back after advertisements load successfully
        void OnExpressAdLoad(List<ExpressAd> ads);
    }
}
