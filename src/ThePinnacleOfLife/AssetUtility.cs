/*
 * Builds project-relative asset path strings for each kind of game resource by filling a fixed
 * folder and extension pattern with the caller's name through Utility.Text.Format. The methods
 * share no state and can be called in any order. Only the dictionary path reads outside state: it
 * uses the current localization language from GameEntry, so its result changes when the language
 * changes. Names are not checked here, so whatever the caller passes goes straight into the path.
 */
using GameFramework;

namespace ThePinnacleOfLife
{
    /// <summary>
    /// 资源工具类。
    /// </summary>
    public static class AssetUtility
    {
        /// <summary>
        /// The flag picks the extension: true gives .bytes and false gives .txt, so ("Game", true)
        /// yields Assets/AssetResources/Configs/Game.bytes.
        /// </summary>
        public static string GetConfigAsset(string assetName, bool fromBytes)
        {
            return Utility.Text.Format("Assets/AssetResources/Configs/{0}.{1}", assetName, fromBytes ? "bytes" : "txt");
        }

        /// <summary>
        /// 获取数据表资源路径。
        /// </summary>
        /// <param name="assetName">数据表资源名称。</param>
        /// <param name="fromBytes">数据表资源是否从二进制流加载。</param>
        /// <returns>数据表资源路径。</returns>
        public static string GetDataTableAsset(string assetName, bool fromBytes)
        {
            return Utility.Text.Format("Assets/AssetResources/DataTables/{0}.{1}", assetName, fromBytes ? "bytes" : "txt");
        }

        /// <summary>
        /// 获取字典资源路径。
        /// </summary>
        /// <param name="assetName">字典资源名称。</param>
        /// <param name="fromBytes">字典资源是否从二进制流加载。</param>
        /// <returns>字典资源路径。</returns>
        public static string GetDictionaryAsset(string assetName, bool fromBytes)
        {
            // The language folder comes from the enum member's ToString, so folder names must
            // match the Language member names exactly; the text variant ends in .xml rather than
            // the .txt used by configs and data tables.
            return Utility.Text.Format("Assets/AssetResources/Localization/{0}/Dictionaries/{1}.{2}", GameEntry.Localization.Language.ToString(), assetName, fromBytes ? "bytes" : "xml");
        }

        /// <summary>
        /// 获取字体资源路径。
        /// </summary>
        /// <param name="assetName">字体资源名称。</param>
        /// <returns>字体资源路径。</returns>
        public static string GetFontAsset(string assetName)
        {
            return Utility.Text.Format("Assets/AssetResources/Fonts/{0}.ttf", assetName);
        }

        /// <summary>
        /// 获取场景资源路径。
        /// </summary>
        /// <param name="assetName">场景资源名称。</param>
        /// <returns>场景资源路径。</returns>
        public static string GetSceneAsset(string assetName)
        {
            return Utility.Text.Format("Assets/AssetResources/Scenes/{0}.unity", assetName);
        }

        /// <summary>
        /// Music is fixed to .mp3, while UI sounds further down are fixed to .wav.
        /// </summary>
        public static string GetMusicAsset(string assetName)
        {
            return Utility.Text.Format("Assets/AssetResources/Music/{0}.mp3", assetName);
        }

        /// <summary>
        /// This overload appends no extension, so the name must already carry one; the next
        /// overload takes the extension separately, without a leading dot, e.g. ("Hit", "ogg")
        /// gives Assets/AssetResources/Sounds/Hit.ogg.
        /// </summary>
        public static string GetSoundAsset(string assetName)
        {
            return Utility.Text.Format("Assets/AssetResources/Sounds/{0}", assetName);
        }

        public static string GetSoundAsset(string assetName, string suffix)
        {
            return Utility.Text.Format("Assets/AssetResources/Sounds/{0}.{1}", assetName, suffix);
        }

        /// <summary>
        /// 获取游戏实体资源路径。
        /// </summary>
        /// <param name="assetName">游戏实体资源名称。</param>
        /// <returns>游戏实体资源路径。</returns>
        public static string GetEntityAsset(string assetName)
        {
            // Entity prefabs come from NGOPrefab, kept apart from the UIPrefab folder used for
            // interface forms.
            return Utility.Text.Format("Assets/AssetResources/NGOPrefab/{0}.prefab", assetName);
        }

        /// <summary>
        /// Unlike the AssetResources helpers, these two take a path relative to the Assets folder,
        /// so the caller supplies every subfolder.
        /// </summary>
        public static string GetPrefabAssetName(string path)
        {
            return Utility.Text.Format("Assets/{0}.prefab", path);
        }

        /// <summary>
        /// Extension defaults to png, so ("UI/Icon") gives Assets/UI/Icon.png; pass the extension
        /// without a dot.
        /// </summary>
        public static string GetImageAssetName(string path, string extension = "png")
        {
            return Utility.Text.Format("Assets/{0}.{1}", path, extension);
        }

        /// <summary>
        /// 获取界面资源路径。
        /// </summary>
        /// <param name="assetName">界面资源名称。</param>
        /// <returns>界面资源路径。</returns>
        public static string GetUIFormAsset(string assetName)
        {
            return Utility.Text.Format("Assets/AssetResources/UIPrefab/{0}.prefab", assetName);
        }

        /// <summary>
        /// 获取界面声音资源路径。
        /// </summary>
        /// <param name="assetName">界面声音资源名称。</param>
        /// <returns>界面声音资源路径。</returns>
        public static string GetUISoundAsset(string assetName)
        {
            return Utility.Text.Format("Assets/AssetResources/UISounds/{0}.wav", assetName);
        }
    }
}
