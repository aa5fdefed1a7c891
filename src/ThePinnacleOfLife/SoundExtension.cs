/*
 * Adds sound helpers to SoundComponent. PlayUISound turns a name into a sound asset and plays it
 * in the "UISound" group, which the group name must match. IsMuted and Mute read and set a named
 * group's Mute flag.
 */
using UnityGameFramework.Runtime;

namespace ThePinnacleOfLife
{
    public static class SoundExtension
    {
        private const string UISoundGroupName = "UISound";

        public static int PlayUISound(this SoundComponent soundComponent, string uiSoundName, object userData = null)
        {
            return soundComponent.PlaySound(AssetUtility.GetUISoundAsset(uiSoundName), UISoundGroupName, userData);
        }

        public static bool IsMuted(this SoundComponent soundComponent, string soundGroupName)
        {
            return soundComponent.GetSoundGroup(soundGroupName).Mute;
        }

        public static void Mute(this SoundComponent soundComponent, string soundGroupName, bool mute)
        {
            soundComponent.GetSoundGroup(soundGroupName).Mute = mute;
        }
    }
}
