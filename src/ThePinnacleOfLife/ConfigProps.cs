/*
 * Defines one row of the Prop table and the static store that loads and serves those rows keyed by
 * GenerateID. LoadConfig turns CSV text into dictionaries through LFConfigCore, registers the
 * store under a clear layer and empties it. It then copies the GenerateID, Name, UseType,
 * TypeRescID and Icon columns into a new ConfigPropData per row. The lookup, the iteration helper
 * and GetConfigPropList all work on that one dictionary.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace ThePinnacleOfLife
{
    public class ConfigPropData
    {
        public int GenerateID;
        public string Name;
        public int UseType;
        public int TypeRescID;
        public string Icon;
    }

    /// <summary>
    /// 表名:Prop
    /// </summary>
    public class ConfigProps
    {
        /// <summary>
        /// Reports its result by return value instead of by throwing: null after all rows are
        /// stored, otherwise the message of the first failure. A repeated GenerateID stops the load
        /// at that row, and rows added before it stay in the table.
        /// </summary>
        public static string LoadConfig(string csvtext, int clear_layer = 0, string csvname = "Prop")
        {
            try {
                List<Dictionary<string, string>> data_list = LFConfigCore.LoadCSV(csvtext);
                if (data_list == null)
                    throw new System.Exception("读取" + csvname + "内容失败");

                LFConfigCore.RegConfigClearLayer(ConfigPropList, clear_layer);
                ConfigPropList.Clear();
                for (int i = 0; i < data_list.Count; ++i) {
                    Dictionary<string, string> data = data_list[i];
                    ConfigPropData configdatain = new ConfigPropData();
                    configdatain.GenerateID = LFConfigCore.GetInt(data, "GenerateID");
                    configdatain.Name = LFConfigCore.GetString(data, "Name");
                    configdatain.UseType = LFConfigCore.GetInt(data, "UseType");
                    configdatain.TypeRescID = LFConfigCore.GetInt(data, "TypeRescID");
                    configdatain.Icon = LFConfigCore.GetString(data, "Icon");

                    if (AddData(configdatain, configdatain.GenerateID) == false)
                        throw new System.Exception(string.Format("GenerateID={0} is repeated", configdatain.GenerateID));
                }
            }
            catch (System.Exception ex) {

                Debug.LogError(string.Format("read csv config {0} fail! msg: {1}\n", csvname, ex.Message));
                return ex.Message;
            }

            Debug.Log(string.Format("csv config {0} has been readed.\n", csvname));
            return null;
        }

        public static ConfigPropData GetData(int GenerateID)
        {
            if (!ConfigPropList.TryGetValue(GenerateID, out ConfigPropData val)) {

                return null;
            }

            return val;
        }

        /// <summary>
        /// 遍历所有配置数据, callback: 参数为配置数据,bool返回值表示是否继续遍历,返回false表示中断遍历
        /// </summary>
        public static void ForeachConfig(System.Func<ConfigPropData, bool> callback)
        {
            foreach (var pair in ConfigPropList) {
                if (!callback(pair.Value)) {
                    break;
                }
            }
        }

        public static void Clear()
        {
            ConfigPropList.Clear();
        }

        private static bool AddData(ConfigPropData datain, int GenerateID)
        {
            // The first row with a key wins; the caller turns a false result into an exception
            // that names the duplicate key.
            if (ConfigPropList.ContainsKey(GenerateID))
                return false;

            ConfigPropList.Add(GenerateID, datain);
            return true;
        }

        /// <summary>
        /// Hands out the live dictionary, so any change a caller makes to it changes the table that
        /// every other method reads. A later load or Clear empties the same dictionary the caller
        /// holds.
        /// </summary>
        public static Dictionary<int, ConfigPropData> GetConfigPropList
        {
            get { return ConfigPropList; }
        }

        private static Dictionary<int, ConfigPropData> ConfigPropList = new Dictionary<int, ConfigPropData>();
    }
}
