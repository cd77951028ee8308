using com.beltelor.TLPLib.Functional;

namespace Assets.modules.module_sounds
{
    /// <summary>Playing sounds that are optional: nothing happens when none is set.</summary>
    public static class SoundInfoExts {
        public static void playIfSet(this SoundInfo sound) => sound.playIfSet(SoundInfo.PlayIn.activeScene);

        public static void playIfSet(this SoundInfo sound, SoundInfo.PlayIn playIn) {
            if (sound) sound.play(playIn);
        }

        public static void playIfSet(this Option<SoundInfo> sound) {
            foreach (var s in sound) s.playIfSet();
        }
    }
}
