using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

namespace Assets.modules.module_sounds
{
    /// <summary>
    /// A sound set up in the editor: its clip, its volume and whether it is music or a sound. Each <see cref="play"/>
    /// plays it once on an object of its own, which goes away when the clip ends.
    /// </summary>
    [CreateAssetMenu(menuName = "Sounds/Sound Info")]
    public class SoundInfo : ScriptableObject {
        [SerializeField, NotNull] AudioClip _clip;
        [SerializeField, Range(0, 1)] float _volume = 1;
        [SerializeField] AudioType _type = AudioType.Sound;

        public AudioOperations play(float volume = 1, AudioMixerGroup mixerGroup = null) =>
            play(PlayIn.activeScene, volume, mixerGroup);

        public AudioOperations play(AudioMixerGroup mixerGroup) => play(PlayIn.activeScene, 1, mixerGroup);

        /// <summary>Plays nothing while its type of audio is turned off in <see cref="AudioSettings"/>.</summary>
        public AudioOperations play(PlayIn playIn, float volume = 1, AudioMixerGroup mixerGroup = null) {
            if (!AudioSettings.audioEnabled(_type).value) return AudioOperations.empty;
            var go = new GameObject($"Sound: {name}");
            playIn.place(go);
            var source = go.AddComponent<AudioSource>();
            source.clip = _clip;
            source.volume = _volume * volume;
            source.outputAudioMixerGroup = mixerGroup;
            source.Play();
            Destroy(go, _clip.length);
            return new AudioOperations(source);
        }

        /// <summary>The scenes a played sound belongs to: it is cut off when they are unloaded.</summary>
        public sealed class PlayIn {
            public static readonly PlayIn allScenes = new PlayIn(DontDestroyOnLoad);
            public static readonly PlayIn activeScene =
                new PlayIn(go => SceneManager.MoveGameObjectToScene(go, SceneManager.GetActiveScene()));

            public static PlayIn given(Scene scene) => new PlayIn(go => SceneManager.MoveGameObjectToScene(go, scene));

            internal readonly System.Action<GameObject> place;
            PlayIn(System.Action<GameObject> place) { this.place = place; }
        }

        /// <summary>What can be done to a sound that was played.</summary>
        public struct AudioOperations {
            public static readonly AudioOperations empty = new AudioOperations();

            readonly AudioSource source;
            public AudioOperations(AudioSource source) { this.source = source; }

            /// <summary>Whether the sound still plays.</summary>
            public bool isPlaying => source && source.isPlaying;

            /// <summary>Stops the sound if it still plays.</summary>
            public void stop() {
                if (!source) return;
                source.Stop();
                Destroy(source.gameObject);
            }
        }
    }
}
