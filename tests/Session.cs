using System;
using System.IO;
using ThePinnacleOfLife.Host;
using UnityEngine;

namespace ThePinnacleOfLife.Tests
{
    /// <summary>
    /// One run of the host's scene with its own data folder, driven by the host's commands.
    /// </summary>
    internal sealed class Session
    {
        public const string Grid = "MainGame/MainGameUI/GameArea/MapCellGroup/";
        public const string Login = "Login/Login/BG/Show/";
        public const string Tips = "TipsWindow/TipsWindow/Window/";

        private readonly StringWriter output = new StringWriter();

        public Session(bool guideDone = true, string server = "", bool gm = true, string dataDir = null)
        {
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "pinnacle-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            if (guideDone && dataDir == null)
                File.WriteAllText(Path.Combine(DataDir, "GameFrameworkSetting.dat"), "Setting.HasFinishGuide\tTrue\n");
            Host = new GameHost(new HostOptions { DataDir = DataDir, Seed = 1, Gm = gm, Server = server }, output);
        }

        public string DataDir { get; }

        public GameHost Host { get; }

        /// <summary>Runs the command lines and gives what they printed.</summary>
        public string Do(params string[] lines)
        {
            output.GetStringBuilder().Clear();
            foreach (string line in lines) Host.Execute(line);
            return output.ToString();
        }

        public string Screen() => Host.Show();

        /// <summary>The text shown at a path, or null when it is not on screen.</summary>
        public string TextAt(string path)
        {
            if (!IsShown(path)) return null;
            GameObject go = Host.Find(path);
            return go.GetComponent<UnityEngine.UI.Text>()?.text ?? go.GetComponent<UnityEngine.UI.InputField>()?.text;
        }

        public bool IsShown(string path)
        {
            GameObject go = Host.Find(path);
            return go != null && go.activeInHierarchy;
        }

        public void LogIn(string name = "小明", bool male = true)
        {
            Do("click " + Login + (male ? "Button_nan" : "Button_nv"), "type " + Login + "InputField " + name, "click " + Login + "Button_Start", "wait 0.3");
        }

        public static string Cell(int row, int col) => Grid + "#" + (row * 6 + col);

        public string CellText(int row, int col) => TextAt(Cell(row, col) + "/CellItem/Text");

        /// <summary>Sets the preview card through the GM input, then places it at the cell.</summary>
        public void Place(int rescId, int row, int col)
        {
            Do("type MainGame/MainGameUI/InputField " + rescId, "click " + Cell(row, col), "click " + Cell(row, col));
        }

        /// <summary>The first cell that shows the text, as (row, col); (-1, -1) when none does.</summary>
        public (int row, int col) FindCard(string text)
        {
            for (int row = 0; row < 7; row++)
                for (int col = 0; col < 6; col++)
                    if (CellText(row, col) == text) return (row, col);
            return (-1, -1);
        }

        public string Score => TextAt("MainGame/MainGameUI/currency");

        public string Title => TextAt("MainGame/MainGameUI/jobtitle");

        public string Preview => TextAt("MainGame/MainGameUI/FactionArea/PreviewItem/CellItem/Text");

        public string TipsText => TextAt(Tips + "Content");

        /// <summary>A free cell away from the first-love and opposite-sex cards (columns 1 and 4).</summary>
        public static readonly int[] SafeCols = { 0, 2, 3, 5 };
    }
}
