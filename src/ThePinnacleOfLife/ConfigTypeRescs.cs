/*
 * Loads the TypeResc table, whose rows carry a type, a level, a score, and names and icons that
 * may vary with the player's sex. LoadConfig fills a static dictionary keyed by RescID and, in the
 * same pass, records the highest LvID seen for each Type in maxLevelDic. IsMaxLevel reads that
 * record, and GetConfigsByType scans the rows by Type. ParseDic splits the Name and Icon columns
 * into per-sex dictionaries, and GetName picks from them using the current player account.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace ThePinnacleOfLife
{
    public class ConfigTypeRescData
    {
        public int RescID;
        public string Name;
        public int Type;
        public string Icon;
        public int LvID;
        public int Score;
        public int Multiplying;

        /// <summary>
        /// Uses NameDic only when ParseDic found an '&amp;' in the Name column; otherwise the raw
        /// Name is returned. When NameDic is filled, the player's sex must be one of its keys,
        /// because the indexer throws KeyNotFoundException for a missing key.
        /// </summary>
        public string GetName
        {
            get
            {
                if (NameDic.Count > 0) {
                    return NameDic[GameEntry.PlayerAccount.AccountData.Sex];
                }
                return Name;
            }
        }

        public Dictionary<PlayerAccountData.E_Sex, string> IconDic = new Dictionary<PlayerAccountData.E_Sex, string>();
        public Dictionary<PlayerAccountData.E_Sex, string> NameDic = new Dictionary<PlayerAccountData.E_Sex, string>();
    }

    /// <summary>
    /// 表名:TypeResc
    /// </summary>
    public class ConfigTypeRescs
    {
        /// <summary>
        /// Returns null on success and the failure message otherwise. A key in a Name or Icon pair
        /// that is not a number makes int.Parse throw, which ends the load just as a repeated
        /// RescID does.
        /// </summary>
        public static string LoadConfig(string csvtext, int clear_layer = 0, string csvname = "TypeResc")
        {
            try {
                List<Dictionary<string, string>> data_list = LFConfigCore.LoadCSV(csvtext);
                if (data_list == null)
                    throw new System.Exception("读取" + csvname + "内容失败");

                LFConfigCore.RegConfigClearLayer(ConfigTypeRescList, clear_layer);
                ConfigTypeRescList.Clear();
                maxLevelDic.Clear();
                for (int i = 0; i < data_list.Count; ++i) {
                    Dictionary<string, string> data = data_list[i];
                    ConfigTypeRescData configdatain = new ConfigTypeRescData();
                    configdatain.RescID = LFConfigCore.GetInt(data, "RescID");
                    configdatain.Name = LFConfigCore.GetString(data, "Name");
                    configdatain.Type = LFConfigCore.GetInt(data, "Type");
                    configdatain.LvID = LFConfigCore.GetInt(data, "LvID");
                    configdatain.Score = LFConfigCore.GetInt(data, "Score");
                    configdatain.Icon = LFConfigCore.GetString(data, "Icon");
                    ParseDic(configdatain.Icon, configdatain.IconDic);
                    ParseDic(configdatain.Name, configdatain.NameDic);
                    configdatain.Multiplying = LFConfigCore.GetInt(data, "Multiplying");
                    if (AddData(configdatain, configdatain.RescID) == false)
                        throw new System.Exception(string.Format("RescID={0} is repeated", configdatain.RescID));

                    // maxLevelDic is cleared with the table above, so it holds the highest levels
                    // of this load only.
                    if (!maxLevelDic.ContainsKey(configdatain.Type)) {
                        maxLevelDic.Add(configdatain.Type, configdatain.LvID);
                    }
                    else {
                        if (maxLevelDic[configdatain.Type] < configdatain.LvID) {
                            maxLevelDic[configdatain.Type] = configdatain.LvID;
                        }
                    }

                }
            }
            catch (System.Exception ex) {

                Debug.LogError(string.Format("read csv config {0} fail! msg: {1}\n", csvname, ex.Message));
                return ex.Message;
            }

            Debug.Log(string.Format("csv config {0} has been readed.\n", csvname));
            return null;
        }

        public static ConfigTypeRescData GetData(int RescID)
        {
            if (!ConfigTypeRescList.TryGetValue(RescID, out ConfigTypeRescData val)) {

                return null;
            }

            return val;
        }

        /// <summary>
        /// 遍历所有配置数据, callback: 参数为配置数据,bool返回值表示是否继续遍历,返回false表示中断遍历
        /// </summary>
        public static void ForeachConfig(System.Func<ConfigTypeRescData, bool> callback)
        {
            foreach (var pair in ConfigTypeRescList) {
                if (!callback(pair.Value)) {
                    break;
                }
            }
        }

        public static void Clear()
        {
            ConfigTypeRescList.Clear();
            maxLevelDic.Clear();
        }

        /// <summary>
        /// True when level reaches the highest LvID loaded for that type, and false for a type with
        /// no rows. With rows of type 2 at LvID 1, 2 and 3, IsMaxLevel(2, 3) is true and
        /// IsMaxLevel(2, 2) is false.
        /// </summary>
        public static bool IsMaxLevel(int type, int level)
        {
            return maxLevelDic.ContainsKey(type) && level >= maxLevelDic[type];
        }

        public static string GetOppositeSex()
        {
            // Returns the sex-dependent name of the row with RescID 28, so that row must be
            // loaded.
            return GetData(28).GetName;
        }

        /// <summary>
        /// Scans every row on each call and returns a new list, which is empty when no row has that
        /// type.
        /// </summary>
        public static List<ConfigTypeRescData> GetConfigsByType(int typeId)
        {
            List<ConfigTypeRescData> list = new List<ConfigTypeRescData>();
            foreach (var item in ConfigTypeRescList) {
                if (item.Value.Type == typeId) {
                    list.Add(item.Value);
                }
            }
            return list;
        }

        private static bool AddData(ConfigTypeRescData datain, int RescID)
        {
            if (ConfigTypeRescList.ContainsKey(RescID))
                return false;

            ConfigTypeRescList.Add(RescID, datain);
            return true;
        }

        /// <summary>
        /// A string with no '&amp;' gives an empty dictionary, so a single value is ignored even if
        /// it contains '|'. Otherwise, each '&amp;'-separated part that splits into exactly two
        /// pieces on '|' adds an entry, with the first piece parsed as the sex key. Parts of any
        /// other shape are skipped, and for a repeated key the first one stays. For example,
        /// "0|A&amp;1|B" maps keys 0 and 1 to A and B.
        /// </summary>
        private static void ParseDic(string iconStr, Dictionary<PlayerAccountData.E_Sex, string> IconDic)
        {
            IconDic.Clear();
            string[] arr = iconStr.Split('&');
            if (arr.Length <= 1)
            {
                return;
            }
            for (int i = 0; i < arr.Length; i++)
            {
                string[] keyValues = arr[i].Split('|');
                if (keyValues.Length == 2)
                {
                    PlayerAccountData.E_Sex key = (PlayerAccountData.E_Sex)int.Parse(keyValues[0]);
                    if (!IconDic.ContainsKey(key))
                    {
                        IconDic.Add(key, keyValues[1]);
                    }
                }
            }
        }

        private static Dictionary<int, ConfigTypeRescData> ConfigTypeRescList = new Dictionary<int, ConfigTypeRescData>();
        /// <summary>
        /// 配置表应满足每个类型等级数字为从1开始的连续整数。
        /// </summary>
        private static Dictionary<int, int> maxLevelDic = new Dictionary<int, int>();
    }
}
