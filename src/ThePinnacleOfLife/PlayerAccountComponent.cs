/*
 * Holds the current player's account data and the GM display flag as a game framework component,
 * and keeps one local game record as a JSON file under Application.persistentDataPath. The record
 * helpers share only the path properties, so saving, loading and clearing all target
 * GameRecord/game_record.txt.
 */
using GameFramework;
using System.IO;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace ThePinnacleOfLife
{
    public class PlayerAccountComponent : GameFrameworkComponent
    {
        private PlayerAccountData m_PlayerAccountData;

        [SerializeField]
        private bool m_ShowGM = false;

        public const string GameRecordDirectoryName = "GameRecord";
        public const string GameRecordFileName = "game_record.txt";

        public PlayerAccountData AccountData
        {
            get
            {
                return m_PlayerAccountData;
            }
            set
            {
                m_PlayerAccountData = value;
            }
        }
        /// <summary>
        /// Serialises the account with the framework's JSON helper, while the record methods below
        /// use LitJson directly.
        /// </summary>
        public string GetPlayerAccountJsonData()
        {
            string playerAccountJsonData = Utility.Json.ToJson(m_PlayerAccountData);
            return playerAccountJsonData;
        }

        public bool ShowGM
        {
            get
            {
                return m_ShowGM;
            }
            set
            {
                m_ShowGM = value;
            }
        }

        public bool UseRecord { get; set; }

        /// <summary>
        /// A record counts only when both the folder and the file exist.
        /// </summary>
        public bool HasRecord => Directory.Exists(GameRecordFullDirectory) && File.Exists(GameRecordFileFullPath);

        public string GameRecordFullDirectory => string.Format("{0}/{1}", Application.persistentDataPath, GameRecordDirectoryName);

        public string GameRecordFileFullPath => string.Format("{0}/{1}/{2}", Application.persistentDataPath, GameRecordDirectoryName, GameRecordFileName);

        /// <summary>
        /// Creates the folder on first save; each save overwrites the whole file.
        /// </summary>
        public void SaveGameRecord(PlayerRecordData playerRecordData)
        {
            if (false == Directory.Exists(GameRecordFullDirectory))
            {
                Directory.CreateDirectory(GameRecordFullDirectory);
            }

            var json = LitJson.JsonMapper.ToJson(playerRecordData);
            File.WriteAllText(GameRecordFileFullPath, json);
        }

        /// <summary>
        /// Returns null rather than an empty object when there is no record.
        /// </summary>
        public PlayerRecordData LoadGameRecord()
        {
            if (HasRecord)
            {
                var json = File.ReadAllText(GameRecordFileFullPath);

                var result = LitJson.JsonMapper.ToObject<PlayerRecordData>(json);

                return result;
            }

            return null;
        }

        /// <summary>
        /// Deletes only the file and leaves the folder; with no record this does nothing.
        /// </summary>
        public void ClearGameRecord()
        {
            if (HasRecord)
            {
                File.Delete(GameRecordFileFullPath);
            }
        }
    }
}
