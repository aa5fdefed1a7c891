/*
 * Loads every CSV config table from Unity Resources once, and can clear the layer 1 tables through
 * LFConfigCore.
 */
using UnityEngine;

namespace ThePinnacleOfLife
{
    public class GameConfigComponent : UnityGameFramework.Runtime.GameFrameworkComponent
    {
        private bool HasLoadCSV = false;
        /// <summary>
        /// The flag makes later calls do nothing. Each LoadConfig reports failure only through its
        /// return value and log, neither of which is read here, so the flag is set whatever the
        /// results. SensitiveWordManager is initialised after all tables.
        /// </summary>
        public void LoadCSVData()
        {
            if (HasLoadCSV) {
                return;
            }
            ConfigTypes.LoadConfig(LoadData("Type"), 0, "Type");
            ConfigTypeRescs.LoadConfig(LoadData("TypeResc"), 0, "TypeResc");
            ConfigGenerates.LoadConfig(LoadData("Generate"), 0, "Generate");
            ConfigSettlements.LoadConfig(LoadData("Settlement"), 0, "Settlement");
            ConfigProps.LoadConfig(LoadData("Prop"), 0, "Prop");
            ConfigMaskWords.LoadConfig(LoadData("MaskWord"), 0, "MaskWord");
            SensitiveWordManager.GetInstance.InitializeWordMap();
            HasLoadCSV = true;
        }

        /// <summary>
        /// 清除临时表数据
        /// </summary>
        public void ClearTempCSVData()
        {
            LFConfigCore.ClearLayerConfigs(1);
        }

        public string LoadTextAsset(string Filename, bool Local = false)
        {
            // Resources.Load returns null for a missing asset, so a wrong name throws here.
            return Resources.Load<TextAsset>(Filename).text;
        }

        private string LoadData(string path)
        {
            return LoadTextAsset("CSV/" + path, false);
        }
    }
}
