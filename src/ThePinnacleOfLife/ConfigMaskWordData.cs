using UnityEngine;

namespace ThePinnacleOfLife
{
    /// <summary>
    /// Row holder pairing an ID with its MaskWord text.
    /// </summary>
    public class ConfigMaskWordData
    {
        public int ID;
        public string MaskWord;
    }
}
