/*
 * Parses Guide rows from CSV text into ConfigGuideData records, held in a static dictionary keyed
 * by StepID. While loading, it also records the step whose IsStartStep column is 1, which
 * StartStepId exposes. GetData returns a single step, and ForeachConfig walks all of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ThePinnacleOfLife
{
    public class ConfigGuideData
    {
        public int StepID;
        public int ShowType;
        public int MaskType;
        public string FingerType;
        public string DialogText;
        public int DialogDir;
        public int TargetType;
        public string TargetPath;
        public int NextStepId;
        public int IsStartStep;
        public int CardID;
    }

    public class ConfigGuides
    {
        /// <summary>
        /// Returns null on success or the logged exception message on failure; the table is cleared
        /// before reading, and rows read before a failure remain.
        /// </summary>
        public static string LoadConfig(string csvtext, int clear_layer = 0, string csvname = "Guide")
        {
            try
            {
                List<Dictionary<string, string>> datas = LFConfigCore.LoadCSV(csvtext);
                if (datas == null)
                {
                    throw new System.Exception("读取" + csvname + "内容失败");
                }

                LFConfigCore.RegConfigClearLayer(ConfigGuideList, clear_layer);
                ConfigGuideList.Clear();

                for (int i = 0; i < datas.Count; i++)
                {
                    System.Collections.Generic.Dictionary<string, string> data = datas[i];
                    ConfigGuideData dataini = new ConfigGuideData();
                    
                    dataini.StepID = LFConfigCore.GetInt(data, "StepID");
                    dataini.ShowType = LFConfigCore.GetInt(data, "ShowType");
                    dataini.MaskType = LFConfigCore.GetInt(data, "MaskType");
                    dataini.FingerType = LFConfigCore.GetString(data, "FingerType");
                    dataini.DialogText = LFConfigCore.GetString(data, "DialogText");
                    dataini.DialogDir = LFConfigCore.GetInt(data, "DialogDir");
                    dataini.TargetType = LFConfigCore.GetInt(data, "TargetType");
                    dataini.TargetPath = LFConfigCore.GetString(data, "TargetPath");
                    dataini.NextStepId = LFConfigCore.GetInt(data, "NextStepId");
                    dataini.IsStartStep = LFConfigCore.GetInt(data, "IsStartStep");
                    dataini.CardID = LFConfigCore.GetInt(data, "CardID");

                    // With several start rows, the last one read wins. It is set before the
                    // duplicate check, so even a repeated row can set it.
                    if(dataini.IsStartStep == 1)
                    {
                        startStepId = dataini.StepID;
                    }

                    // A repeated StepID aborts the load with an error message.
                    if (!AddData(dataini, dataini.StepID))
                    {
                        throw new System.Exception(string.Format("StepID={0} is repeated", dataini.StepID));
                    }
                }
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError(string.Format("read csv config {0} fail! msg: {1}\n", csvname, ex.Message));
                return ex.Message;
            }

            UnityEngine.Debug.Log(string.Format("csv config {0} has been readed.\n", csvname));
            return null;
        }

        /// <summary>
        /// Returns null when no row has this StepID.
        /// </summary>
        public static ConfigGuideData GetData(int StepID)
        {
            ConfigGuideData ret;
            if (!ConfigGuideList.TryGetValue(StepID, out ret))
                return null;

            return ret;
        }

        /// <summary>
        /// Iterates until callback returns false.
        /// </summary>
        public static void ForeachConfig(System.Func<ConfigGuideData, bool> callback)
        {
            foreach (var item in ConfigGuideList)
            {
                if (!callback(item.Value))
                    break;
            }
        }

        /// <summary>
        /// Empties the table but leaves StartStepId unchanged.
        /// </summary>
        public static void Clear()
        {
            ConfigGuideList.Clear();
        }

        private static System.Collections.Generic.Dictionary<int, ConfigGuideData> ConfigGuideList = new System.Collections.Generic.Dictionary<int, ConfigGuideData>();

        private static bool AddData(ConfigGuideData datain, int StepID)
        {
            if (ConfigGuideList.ContainsKey(StepID))
                return false;

            ConfigGuideList.Add(StepID, datain);
            return true;
        }

        /// <summary>
        /// Starts at 0 and is written only by LoadConfig, so it keeps its value across Clear and
        /// across loads that contain no start row.
        /// </summary>
        private static int startStepId = 0;
        public static int StartStepId { get { return startStepId; } }
    }
}
