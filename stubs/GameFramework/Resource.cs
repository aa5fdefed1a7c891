// Stand-in for UnityGameFramework's resources: LoadAsset reads "Assets/..." under the project
// root and calls back before it returns; .png gives a Texture2D, .prefab a layout, a text file a
// TextAsset; a missing file calls the failure callback.
using System;
using System.IO;
using GameFramework.Resource;
using UnityEngine;

namespace GameFramework.Resource
{
    public enum LoadResourceStatus
    {
        Success,
        NotExist,
    }

    public delegate void LoadAssetSuccessCallback(string assetName, object asset, float duration, object userData);

    public delegate void LoadAssetFailureCallback(string assetName, LoadResourceStatus status, string errorMessage, object userData);

    public sealed class LoadAssetCallbacks
    {
        public LoadAssetCallbacks(LoadAssetSuccessCallback loadAssetSuccessCallback, LoadAssetFailureCallback loadAssetFailureCallback)
        {
            LoadAssetSuccessCallback = loadAssetSuccessCallback;
            LoadAssetFailureCallback = loadAssetFailureCallback;
        }

        public LoadAssetSuccessCallback LoadAssetSuccessCallback { get; }

        public LoadAssetFailureCallback LoadAssetFailureCallback { get; }
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed class ResourceComponent : GameFrameworkComponent
    {
        public void LoadAsset(string assetName, LoadAssetCallbacks loadAssetCallbacks)
        {
            LoadAsset(assetName, loadAssetCallbacks, null);
        }

        public void LoadAsset(string assetName, LoadAssetCallbacks loadAssetCallbacks, object userData)
        {
            string path = Path.Combine(Application.ProjectRoot, assetName);
            if (!File.Exists(path))
            {
                loadAssetCallbacks.LoadAssetFailureCallback?.Invoke(assetName, LoadResourceStatus.NotExist, "no asset " + assetName, userData);
                return;
            }
            object asset;
            switch (Path.GetExtension(path))
            {
                case ".png":
                    byte[] png = File.ReadAllBytes(path);
                    int Be(int at) => png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
                    // Only the size is taken, from the big-endian width and height at bytes 16 and
                    // 20 of the PNG header; the image's pixels are not read from the file.
                    asset = new Texture2D(Be(16), Be(20)) { name = Path.GetFileNameWithoutExtension(path) };
                    break;
                case ".prefab":
                    asset = Layout.Load(path);
                    break;
                default:
                    asset = new TextAsset(File.ReadAllText(path)) { name = Path.GetFileNameWithoutExtension(path) };
                    break;
            }
            // The duration is always 0 here; the framework passes how long the load took.
            loadAssetCallbacks.LoadAssetSuccessCallback(assetName, asset, 0f, userData);
        }
    }
}
