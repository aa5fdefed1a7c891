// Stand-in for UnityGameFramework's config, setting, sound and localization components.
// Config reads `Name<TAB>Value` lines; settings are kept in a file under persistentDataPath;
// sounds play nothing, as there is no audio device.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace GameFramework.Localization
{
    public enum Language
    {
        Unspecified,
        ChineseSimplified,
        English,
    }
}

namespace GameFramework.Sound
{
    public interface ISoundGroup
    {
        string Name { get; }

        bool Mute { get; set; }
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed class ConfigComponent : GameFrameworkComponent
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>Reads `Name&lt;TAB&gt;Value` lines from the asset; # starts a comment.</summary>
        public void ReadData(string configAssetName)
        {
            // The file is read at once from the project root and no event is raised; the
            // framework's ReadData loads the config as an asset and reports the result through
            // events.
            foreach (string line in File.ReadAllLines(Path.Combine(Application.ProjectRoot, configAssetName)))
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                string[] cells = line.Split('\t');
                if (cells.Length >= 2) values[cells[0].Trim()] = cells[1].Trim();
            }
        }

        public string GetString(string configName) => values[configName];

        public int GetInt(string configName) => int.Parse(values[configName], CultureInfo.InvariantCulture);

        public float GetFloat(string configName) => float.Parse(values[configName], CultureInfo.InvariantCulture);

        public bool GetBool(string configName) => bool.Parse(values[configName]);
    }

    public sealed class SettingComponent : GameFrameworkComponent
    {
        private const string FileName = "GameFrameworkSetting.dat";
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        private string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        private void Start()
        {
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
            }
        }

        public bool GetBool(string settingName, bool defaultValue)
        {
            return values.TryGetValue(settingName, out string value) ? bool.Parse(value) : defaultValue;
        }

        public void SetBool(string settingName, bool value)
        {
            values[settingName] = value.ToString();
        }

        public bool Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in values) lines.Add(pair.Key + "\t" + pair.Value);
            File.WriteAllLines(FilePath, lines);
            return true;
        }
    }

    public sealed class SoundComponent : GameFrameworkComponent
    {
        private sealed class SoundGroup : GameFramework.Sound.ISoundGroup
        {
            public string Name { get; set; }

            public bool Mute { get; set; }
        }

        private readonly Dictionary<string, SoundGroup> groups = new Dictionary<string, SoundGroup>();
        private int serial;

        public bool AddSoundGroup(string soundGroupName)
        {
            if (groups.ContainsKey(soundGroupName)) return false;
            groups[soundGroupName] = new SoundGroup { Name = soundGroupName };
            return true;
        }

        public GameFramework.Sound.ISoundGroup GetSoundGroup(string soundGroupName)
        {
            return groups.TryGetValue(soundGroupName, out SoundGroup group) ? group : null;
        }

        /// <summary>Returns the serial id of the sound; no sound is heard here.</summary>
        public int PlaySound(string soundAssetName, string soundGroupName, object userData)
        {
            if (!groups.ContainsKey(soundGroupName)) throw new System.Exception("no sound group " + soundGroupName);
            return ++serial;
        }
    }

    public sealed class LocalizationComponent : GameFrameworkComponent
    {
        /// <summary>
        /// Starts as ChineseSimplified whatever language the device uses; the framework's component
        /// starts from the system language, or from the language chosen in the editor.
        /// </summary>
        public GameFramework.Localization.Language Language { get; set; } = GameFramework.Localization.Language.ChineseSimplified;
    }
}
