/*
 * Loads the Type table into a static dictionary keyed by TypeID. Each row keeps a name, a Function
 * value, a list of integers from the Merge column, and an IconBG string that ParseIconDic also
 * splits into a per-sex dictionary. LoadConfig empties the table and then adds rows one by one,
 * and GetData and ForeachConfig read whatever that left.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace ThePinnacleOfLife
{
    public class ConfigTypeData
    {
        public int TypeID;
        public string Name;
        public string IconBG;
        public int Function;
        /// <summary>
        /// Filled by LoadConfig from the '|'-separated Merge column; each new row starts with an
        /// empty list.
        /// </summary>
        public List<int> Merge = new List<int>();
        public Dictionary<PlayerAccountData.E_Sex, string> IconBgDic = new Dictionary<PlayerAccountData.E_Sex, string>();
    }

    /// <summary>
    /// 表名:Type
    /// </summary>
    public class ConfigTypes
    {
        /// <summary>
        /// Returns null on success and the failure message otherwise. A repeated TypeID, or a Merge
        /// piece or icon key that int.Parse rejects, stops the load at that row, and earlier rows
        /// stay.
        /// </summary>
        public static string LoadConfig(string csvtext, int clear_layer = 0, string csvname = "Type")
        {
            try {
                List<Dictionary<string, string>> data_list = LFConfigCore.LoadCSV(csvtext);
                if (data_list == null)
                    throw new System.Exception("读取" + csvname + "内容失败");

                LFConfigCore.RegConfigClearLayer(ConfigTypeList, clear_layer);
                ConfigTypeList.Clear();
                for (int i = 0; i < data_list.Count; ++i) {
                    Dictionary<string, string> data = data_list[i];
                    ConfigTypeData configdatain = new ConfigTypeData();
                    configdatain.TypeID = LFConfigCore.GetInt(data, "TypeID");
                    configdatain.Name = LFConfigCore.GetString(data, "Name");
                    // Each piece that LFConfigCore.GetList passes to the callback is parsed as an
                    // int and appended in column order.
                    LFConfigCore.GetList(data, "Merge", (s) => {
                        configdatain.Merge.Add(int.Parse(s));
                    }, '|');
                    configdatain.IconBG = LFConfigCore.GetString(data, "IconBG");
                    ParseIconDic(configdatain.IconBG, configdatain.IconBgDic);

                    configdatain.Function = LFConfigCore.GetInt(data, "Function");
                    if (AddData(configdatain, configdatain.TypeID) == false)
                        throw new System.Exception(string.Format("TypeID={0} is repeated", configdatain.TypeID));
                }
            }
            catch (System.Exception ex) {

                Debug.LogError(string.Format("read csv config {0} fail! msg: {1}\n", csvname, ex.Message));
                return ex.Message;
            }

            Debug.Log(string.Format("csv config {0} has been readed.\n", csvname));
            return null;
        }

        public static ConfigTypeData GetData(int TypeID)
        {
            if (!ConfigTypeList.TryGetValue(TypeID, out ConfigTypeData val)) {

                return null;
            }

            return val;
        }

        /// <summary>
        /// 遍历所有配置数据, callback: 参数为配置数据,bool返回值表示是否继续遍历,返回false表示中断遍历
        /// </summary>
        public static void ForeachConfig(System.Func<ConfigTypeData, bool> callback)
        {
            foreach (var pair in ConfigTypeList) {
                if (!callback(pair.Value)) {
                    break;
                }
            }
        }

        public static void Clear()
        {
            ConfigTypeList.Clear();
        }

        private static bool AddData(ConfigTypeData datain, int TypeID)
        {
            if (ConfigTypeList.ContainsKey(TypeID))
                return false;

            ConfigTypeList.Add(TypeID, datain);
            return true;
        }
        /// <summary>
        /// Unlike ParseDic in ConfigTypeRescs, this parses a string without '&amp;' too, so a
        /// single "1|bg" gives one entry. Every part that splits into exactly two pieces on '|'
        /// adds its value under the parsed key, and the first occurrence of a key wins. Other
        /// parts, including a plain name with no '|', are skipped.
        /// </summary>
        private static void ParseIconDic(string iconStr,Dictionary<PlayerAccountData.E_Sex, string> IconDic)
        {
            IconDic.Clear();
            string[] arr = iconStr.Split('&');
            foreach (var item in arr) {
                string[] keyValues = item.Split('|');
                if (keyValues.Length == 2) {
                    PlayerAccountData.E_Sex key = (PlayerAccountData.E_Sex)int.Parse(keyValues[0]);
                    if (!IconDic.ContainsKey(key)) {
                        IconDic.Add(key, keyValues[1]);
                    }
                }
            }
        }
        private static Dictionary<int, ConfigTypeData> ConfigTypeList = new Dictionary<int, ConfigTypeData>();
    }
}
