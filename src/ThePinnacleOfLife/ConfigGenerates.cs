/*
 * Parses Generate rows from CSV text into ConfigGenerateData records, kept in one static
 * dictionary keyed by GenerateID. Each record also draws weighted random keys. For each row,
 * LoadConfig copies the two weight strings, builds their weight tables and totals, and then adds
 * the record. A repeated GenerateID ends the load with an error message. Each draw method needs
 * its matching Make method to have run first, because the tables are only created there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ThePinnacleOfLife
{
    public class ConfigGenerateData
    {
        public int GenerateID;
        public string Probability;
        public string TreasureBoxProbability;

        public Dictionary<int, int> ProbabilityDic { get; private set; }

        public Dictionary<int, int> TreasureBoxProbabilityDic {  get; private set; }

        public int SumTotal { get; private set; }
        public int TreasureBoxSumTotal { get; private set; }

        /// <summary>
        /// Probability is a list of "key|weight" entries joined by '&amp;'. Entries without exactly
        /// one '|' are skipped, a repeated key keeps its first weight and adds nothing to SumTotal,
        /// and a non-integer part makes int.Parse throw. Example: "1|30&amp;2|70&amp;1|5" gives
        /// {1:30, 2:70} and SumTotal 100.
        /// </summary>
        public void MakeProbabilityDic()
        {
            ProbabilityDic = new Dictionary<int, int>();
            this.SumTotal = 0;
            var data = this.Probability.Split('&');
            for (int i = 0, len = data.Length; i < len; i++)
            {
                string[] unit = data[i].Split('|');
                if (unit.Length == 2)
                {
                    int ProbInt = int.Parse(unit[0]);
                    int Probpercentage = int.Parse(unit[1]);
                    
                    if (!ProbabilityDic.ContainsKey(ProbInt))
                    {
                        ProbabilityDic.Add(ProbInt, Probpercentage);
                        this.SumTotal += Probpercentage;                        
                    }
                }
            }
        }

        /// <summary>
        /// Same parsing as MakeProbabilityDic, applied to TreasureBoxProbability and summed into
        /// TreasureBoxSumTotal.
        /// </summary>
        public void MakeTreasureBoxProbabilityDic()
        {
            TreasureBoxProbabilityDic = new Dictionary<int, int>();
            this.TreasureBoxSumTotal = 0;
            var data = this.TreasureBoxProbability.Split('&');
            for (int i = 0, len = data.Length; i < len; i++)
            {
                string[] unit = data[i].Split('|');
                if (unit.Length == 2)
                {
                    int ProbInt = int.Parse(unit[0]);
                    int Probpercentage = int.Parse(unit[1]);

                    if (!TreasureBoxProbabilityDic.ContainsKey(ProbInt))
                    {
                        TreasureBoxProbabilityDic.Add(ProbInt, Probpercentage);
                        this.TreasureBoxSumTotal += Probpercentage;
                    }
                }
            }
        }

        /// <summary>
        /// Picks a value in [0, SumTotal) and walks the entries, subtracting each weight until the
        /// value falls inside one. With {1:30, 2:70}, a pick of 45 passes key 1 (45 becomes 15) and
        /// returns 2; a pick of 29 returns 1.
        /// </summary>
        public int GenerateRandomNumber()
        {
            int RandomInt = UnityEngine.Random.Range(0, this.SumTotal);
            foreach(var item in ProbabilityDic)
            {
                if(RandomInt < item.Value)
                {
                    return item.Key;
                }

                RandomInt -= item.Value;
            }

            // Reached when there are no entries or every weight is zero.
            return -1;
        }

        /// <summary>
        /// Weighted pick over TreasureBoxProbabilityDic, worked the same way as
        /// GenerateRandomNumber.
        /// </summary>
        public int GenerateTreausreBoxRandomNumber()
        {
            int RandomInt = UnityEngine.Random.Range(0, this.TreasureBoxSumTotal);
            foreach (var item in TreasureBoxProbabilityDic)
            {
                if (RandomInt < item.Value)
                {
                    return item.Key;
                }

                RandomInt -= item.Value;
            }

            return -1;
        }
    }

    public class ConfigGenerates
    {
        /// <summary>
        /// Returns null on success, or the logged exception message on any failure; rows added
        /// before a failing row stay in the table.
        /// </summary>
        public static string LoadConfig(string csvtext, int clear_layer = 0, string csvname = "Generate")
        {
            try
            {
                List<Dictionary<string, string>> datas = LFConfigCore.LoadCSV(csvtext);
                if (datas == null)
                {
                    throw new System.Exception("读取" + csvname + "内容失败");
                }

                // The table is emptied before any row is added, so a reload replaces the earlier
                // rows instead of merging with them.
                LFConfigCore.RegConfigClearLayer(ConfigGenerateList, clear_layer);
                ConfigGenerateList.Clear();

                for (int i = 0; i < datas.Count; i++)
                {
                    System.Collections.Generic.Dictionary<string, string> data = datas[i];
                    ConfigGenerateData dataini = new ConfigGenerateData();
                    
                    dataini.GenerateID = LFConfigCore.GetInt(data, "GenerateID");
                    dataini.Probability = LFConfigCore.GetString(data, "Probability");
                    // Each Make call must come after its string is assigned, because it parses the
                    // field as it is at call time.
                    dataini.MakeProbabilityDic();
                    dataini.TreasureBoxProbability = LFConfigCore.GetString(data, "TreasureBoxProbability");
                    dataini.MakeTreasureBoxProbabilityDic();

                    // A repeated GenerateID throws into the catch below, so no later rows are
                    // read.
                    if (!AddData(dataini, dataini.GenerateID))
                    {
                        throw new System.Exception(string.Format("GenerateID={0} is repeated", dataini.GenerateID));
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


        public static ConfigGenerateData GetData(int GenerateID)
        {
            ConfigGenerateData ret;
            if (!ConfigGenerateList.TryGetValue(GenerateID, out ret))
                return null;

            return ret;
        }

        /// <summary>
        /// Stops at the first record for which callback returns false.
        /// </summary>
        public static void ForeachConfig(System.Func<ConfigGenerateData, bool> callback)
        {
            foreach (var item in ConfigGenerateList)
            {
                if (!callback(item.Value))
                    break;
            }
        }

        public static void Clear()
        {
            ConfigGenerateList.Clear();
        }

        /// <summary>
        /// Static, so every caller and every load share this one table.
        /// </summary>
        private static System.Collections.Generic.Dictionary<int, ConfigGenerateData> ConfigGenerateList = new System.Collections.Generic.Dictionary<int, ConfigGenerateData>();

        private static bool AddData(ConfigGenerateData datain, int GenerateID)
        {
            if (ConfigGenerateList.ContainsKey(GenerateID))
                return false;

            ConfigGenerateList.Add(GenerateID, datain);
            return true;
        }
    }
}
