/*
 * Reads text assets from Unity's Resources folder, with LoadData adding the "Data/" prefix, and
 * has LFConfigCore clear the configs of layer 1. The flag makes every call to LoadCSVData after
 * the first return at once.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using ThePinnacleOfLife;

namespace CatsAndDogs
{
    public class GameDataManager
    {
        bool HasLoadCSV = false;
        public void LoadCSVData()
        {
            if (HasLoadCSV)
                return;

            HasLoadCSV = true;
        }

        public void ClearTempCSVData()
        {
            LFConfigCore.ClearLayerConfigs(1);
        }

        public string LoadTextAsset(string Filename,bool Local = false)
        {
            TextAsset textAsset = Resources.Load<TextAsset>(Filename);
            return textAsset.text;
        }

        private string LoadData(string path)
        {
            return LoadTextAsset("Data/" + path);
        }
    }
}
