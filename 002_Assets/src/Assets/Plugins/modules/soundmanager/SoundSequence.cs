using System.Collections.Generic;
using com.beltelor.TLPLib.Concurrent;

namespace Assets.modules.module_sounds
{
    /// <summary>
    /// Plays sounds one after another: a sound given while another one of the sequence still plays waits for it to
    /// end (and for those given before it).
    /// </summary>
    public class SoundSequence {
        readonly Queue<SoundInfo> waiting = new Queue<SoundInfo>();
        SoundInfo.AudioOperations playing = SoundInfo.AudioOperations.empty;
        bool watching;

        public void play(SoundInfo sound) {
            waiting.Enqueue(sound);
            if (!playing.isPlaying && waiting.Count == 1) playNext();
            if (watching) return;
            watching = true;
            ASync.EveryFrame(() => {
                if (!playing.isPlaying && waiting.Count > 0) playNext();
                watching = waiting.Count > 0 || playing.isPlaying;
                return watching;
            });
        }

        void playNext() => playing = waiting.Dequeue().play();
    }
}
