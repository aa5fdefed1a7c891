using UnityEngine;

namespace FenvaDex.Union
{
    public interface INativeAdListener
    {
        void OnError(int code, string message);

        /// <summary>
        /// The AndroidJavaObject parameter ties implementers to Unity's Android interop, alongside
        /// the wrapped NativeAd.
        /// </summary>
        void OnNativeAdLoad(AndroidJavaObject list, NativeAd ad);//This function will be called back after advertisements load successfully
    }
}
