/*
 * Holds the MaskWord table in a static dictionary keyed by ID and fills it from CSV text.
 * LoadConfig parses the text through LFConfigCore, registers the dictionary with the given clear
 * layer, empties it and then adds one ConfigMaskWordData per row. GetData, ForeachConfig and
 * GetWordsTotalCount read that same dictionary, so they see whatever the last load or Clear left
 * in it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace ThePinnacleOfLife
{
    /// <summary>
    /// 表名:MaskWord
    /// </summary>
    public class ConfigMaskWords
    {
        /// <summary>
        /// Returns null on success or the exception message on failure, and logs either way, so no
        /// exception reaches the caller. The table is emptied before the loop, so a failure
        /// partway, such as a repeated ID, leaves only the rows added before it.
        /// </summary>
        public static string LoadConfig(string csvtext, int clear_layer = 0, string csvname = "MaskWord")
        {
            try {
                List<Dictionary<string, string>> data_list = LFConfigCore.LoadCSV(csvtext);
                if (data_list == null)
                    throw new System.Exception("读取" + csvname + "内容失败");

                LFConfigCore.RegConfigClearLayer(ConfigMaskWordList, clear_layer);
                ConfigMaskWordList.Clear();
                for (int i = 0; i < data_list.Count; ++i) {
                    Dictionary<string, string> data = data_list[i];
                    ConfigMaskWordData configdatain = new ConfigMaskWordData();
                    configdatain.ID = LFConfigCore.GetInt(data, "ID");
                    configdatain.MaskWord = LFConfigCore.GetString(data, "MaskWord");

                    if (AddData(configdatain, configdatain.ID) == false)
                        throw new System.Exception(string.Format("ID={0} is repeated", configdatain.ID));
                }
            }
            catch (System.Exception ex) {

                Debug.LogError(string.Format("read csv config {0} fail! msg: {1}\n", csvname, ex.Message));
                return ex.Message;
            }

            Debug.Log(string.Format("csv config {0} has been readed.\n", csvname));
            return null;
        }

        public static ConfigMaskWordData GetData(int ID)
        {
            // An ID that was not loaded gives null, so callers must check the result.
            if (!ConfigMaskWordList.TryGetValue(ID, out ConfigMaskWordData val)) {

                return null;
            }

            return val;
        }

        /// <summary>
        /// 遍历所有配置数据, callback: 参数为配置数据,bool返回值表示是否继续遍历,返回false表示中断遍历
        /// </summary>
        public static void ForeachConfig(System.Func<ConfigMaskWordData, bool> callback)
        {
            // Iterates in dictionary order, not sorted by ID; the callback must not add to or
            // remove from the table while this runs, or the enumerator throws
            // InvalidOperationException.
            foreach (var pair in ConfigMaskWordList) {
                if (!callback(pair.Value)) {
                    break;
                }
            }
        }

        public static void Clear()
        {
            ConfigMaskWordList.Clear();
        }

        private static bool AddData(ConfigMaskWordData datain, int ID)
        {
            if (ConfigMaskWordList.ContainsKey(ID))
                return false;

            ConfigMaskWordList.Add(ID, datain);
            return true;
        }

        /// <summary>
        /// 屏蔽字总数
        /// </summary>
        public static int GetWordsTotalCount
        {
            get { return ConfigMaskWordList.Count; }
        }

        private static Dictionary<int, ConfigMaskWordData> ConfigMaskWordList = new Dictionary<int, ConfigMaskWordData>();
    }
}
