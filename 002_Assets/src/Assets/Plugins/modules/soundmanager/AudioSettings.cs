/*
 * Holds the player's sound and music on/off switches as reactive values stored in player
 * preferences, both defaulting to on, and selects one by audio type.
 */
using UnityEngine;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;

namespace Assets.modules.module_sounds
{
    public static class AudioSettings
    {
        public static readonly IRxRef<bool> soundsEnabled;
        public static readonly IRxRef<bool> musicEnabled;

        static AudioSettings()
        {
            soundsEnabled = PrefVal.player.boolean("sounds-enabled", true);
            musicEnabled = PrefVal.player.boolean("music-enabled", true);
        }

        public static IRxVal<bool> audioEnabled(AudioType type) {
            switch (type) {
                case AudioType.Music:
                    return musicEnabled;
                case AudioType.Sound:
                    return soundsEnabled;
            }
            // An AudioType outside Music and Sound logs an error and yields a constant false
            // value, so that audio stays off.
            Log.d.error($"Unknown enum type: {System.Enum.GetName(typeof(AudioType), type)}");
            return RxVal.cached(false);
        }
    }
}
