/*
 * Reports a feed ad load as an error code and message or a FeedAd list.
 */
using System.Collections.Generic;

namespace FenvaDex.Union
{
    public interface IFeedAdListener
    {
        void OnError(int code, string message);
        void OnFeedAdLoad(IList<FeedAd> ads);
    }
}
