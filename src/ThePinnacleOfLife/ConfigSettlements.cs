/*
 * Loads the Settlement table into a static dictionary keyed by SettlementID and turns a settlement
 * row plus two owned items into one of three result strings. Each row stores the car and residence
 * levels to compare against, and the texts Best, Normal and Last. GetAchievementStr reads this
 * table and looks up the items in ConfigTypeRescs, so both tables must be loaded before it is
 * called.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace ThePinnacleOfLife
{
    public class ConfigSettlementData
    {
        public int SettlementID;
        public int CarID;
        public int ResidenceID;
        public string Best;
        public string Normal;
        public string Last;
    }

    /// <summary>
    /// 表名:Settlement
    /// </summary>
    public class ConfigSettlements
    {
        /// <summary>
        /// Returns null on success and the failure message otherwise. The table is emptied first,
        /// so a repeated SettlementID leaves only the rows read before it.
        /// </summary>
        public static string LoadConfig(string csvtext, int clear_layer = 0, string csvname = "Settlement")
        {
            try {
                List<Dictionary<string, string>> data_list = LFConfigCore.LoadCSV(csvtext);
                if (data_list == null)
                    throw new System.Exception("读取" + csvname + "内容失败");

                LFConfigCore.RegConfigClearLayer(ConfigSettlementList, clear_layer);
                ConfigSettlementList.Clear();
                for (int i = 0; i < data_list.Count; ++i) {
                    Dictionary<string, string> data = data_list[i];
                    ConfigSettlementData configdatain = new ConfigSettlementData();
                    configdatain.SettlementID = LFConfigCore.GetInt(data, "SettlementID");
                    configdatain.CarID = LFConfigCore.GetInt(data, "CarID");
                    configdatain.ResidenceID = LFConfigCore.GetInt(data, "ResidenceID");
                    configdatain.Best = LFConfigCore.GetString(data, "Best");
                    configdatain.Normal = LFConfigCore.GetString(data, "Normal");
                    configdatain.Last = LFConfigCore.GetString(data, "Last");

                    if (AddData(configdatain, configdatain.SettlementID) == false)
                        throw new System.Exception(string.Format("SettlementID={0} is repeated", configdatain.SettlementID));
                }
            }
            catch (System.Exception ex) {

                Debug.LogError(string.Format("read csv config {0} fail! msg: {1}\n", csvname, ex.Message));
                return ex.Message;
            }

            Debug.Log(string.Format("csv config {0} has been readed.\n", csvname));
            return null;
        }

        public static ConfigSettlementData GetData(int SettlementID)
        {
            if (!ConfigSettlementList.TryGetValue(SettlementID, out ConfigSettlementData val)) {

                return null;
            }

            return val;
        }

        /// <summary>
        /// 遍历所有配置数据, callback: 参数为配置数据,bool返回值表示是否继续遍历,返回false表示中断遍历
        /// </summary>
        public static void ForeachConfig(System.Func<ConfigSettlementData, bool> callback)
        {
            foreach (var pair in ConfigSettlementList) {
                if (!callback(pair.Value)) {
                    break;
                }
            }
        }

        public static void Clear()
        {
            ConfigSettlementList.Clear();
        }

        private static bool AddData(ConfigSettlementData datain, int SettlementID)
        {
            if (ConfigSettlementList.ContainsKey(SettlementID))
                return false;

            ConfigSettlementList.Add(SettlementID, datain);
            return true;
        }
        /// <summary>
        /// Counts how many of the two items reach the row's thresholds. Starting from 1, each item
        /// ID above 0 whose LvID is at least the row's CarID or ResidenceID adds one. For example,
        /// CarID 3 with a vehicle of LvID 4 adds one, and ResidenceID 5 with a house of LvID 2 does
        /// not, so level is 2 and Normal is returned. The job must be a loaded SettlementID, and
        /// any item ID above 0 must be a loaded RescID, because the looked-up rows are used
        /// directly.
        /// </summary>
        public static string GetAchievementStr(int job, int vehicle, int house)
        {
            int level = 1;
            ConfigSettlementData SettlementData = GetData(job);
            // An ID of 0 or below means no item and skips the lookup.
            if (vehicle > 0 && SettlementData.CarID <= ConfigTypeRescs.GetData(vehicle).LvID) {
                level++;
            }
            if (house > 0 && SettlementData.ResidenceID <= ConfigTypeRescs.GetData(house).LvID) {
                level++;
            }

            if (level == 1) {
                return SettlementData.Last;
            }
            else if (level == 2) {
                return SettlementData.Normal;
            }
            else if (level == 3) {
                return SettlementData.Best;
            }
            return "Error";
        }
        private static Dictionary<int, ConfigSettlementData> ConfigSettlementList = new Dictionary<int, ConfigSettlementData>();
    }
}
