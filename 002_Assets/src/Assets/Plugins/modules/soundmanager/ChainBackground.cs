/*
 * Plays a list of clips back to back in a loop using two AudioSources in turn. One plays while the
 * other is already scheduled on the DSP clock to start when the first ends.
 */
using AdvancedInspector;
using JetBrains.Annotations;
using UnityEngine;
using com.beltelor.TLPLib.Components.Interfaces;

namespace Assets.modules.module_sounds
{
    [AdvancedInspector(true)]
    public class ChainBackgroundAudio : ScriptableObject
    {
        [Expandable(true, true)]
        public AudioClip[] chain;
    }

    public class ChainBackgroundPlayer : MonoBehaviour, IMB_Update {
        private ChainBackgroundAudio chainSO;
        
        private int chainIndex = 0;
        private AudioSource currentSource;
        private AudioSource nextSource;
        
        /// <summary>
        /// The chain must be non-empty, since the first clip is read by index straight away. The
        /// second source is scheduled to start exactly when the first clip's length has elapsed.
        /// </summary>
        public void init(ChainBackgroundAudio chainSO) {
            this.chainSO = chainSO;
            currentSource = createAudioSource();
            nextSource = createAudioSource();
            playNext(currentSource, 0);
            playNext(nextSource, currentSource.clip.length);
        }

        private AudioSource createAudioSource() {
            var s = gameObject.AddComponent<AudioSource>();
            s.loop = false;
            return s;
        }

        private void playNext(AudioSource audio, float delay) {
            // chainIndex wraps after the last clip. With 3 clips, init uses 0 and 1, the first
            // refill uses 2, and the next wraps to 0.
            audio.clip = chainSO.chain[chainIndex];
            audio.PlayScheduled(UnityEngine.AudioSettings.dspTime + delay);
            chainIndex++;
            if (chainIndex >= chainSO.chain.Length)
                chainIndex = 0;
        }
        
        // Tracks when song ends and swaps to the next source.
        public void Update() {
            if (!currentSource.isPlaying) {
                // The finished source is rescheduled to start when the other source's clip ends
                // (length minus its played time). The swap then makes the other source the current
                // one.
                playNext(currentSource, nextSource.clip.length - nextSource.time);
                swap();
            }
        }

        private void swap() {
            var temp = currentSource;
            currentSource = nextSource;
            nextSource = temp;
        }
    }
}
