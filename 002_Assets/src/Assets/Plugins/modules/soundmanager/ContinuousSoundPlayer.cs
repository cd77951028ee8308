using com.beltelor.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.modules.module_sounds
{
    /// <summary>
    /// Plays a <see cref="ContinuousSoundInfo"/> on this object, looped, until it is stopped or faded out. Its volume is
    /// the sound's volume times the one given to it, and, when set so, the volume at its target's distance from the
    /// listener. It keeps to <see cref="AudioSettings"/>: while that type of audio is off it is silent, and it plays on
    /// when it is turned back on.
    /// </summary>
    public class ContinuousSoundPlayer : MonoBehaviour, IMB_OnEnable, IMB_Update {
        [SerializeField, NotNull] ContinuousSoundInfo _sound;
        [SerializeField] bool _playOnEnable;
        [SerializeField] bool _volumeFromDistance;

        AudioSource source;
        GameObject target;
        float volume = 1;
        bool playing;
        float fadeOutStartedAt = -1;

        public void init(ContinuousSoundInfo sound, bool playOnEnable, bool volumeFromDistance) {
            _sound = sound;
            _playOnEnable = playOnEnable;
            _volumeFromDistance = volumeFromDistance;
            if (playOnEnable && isActiveAndEnabled) play();
        }

        public void OnEnable() {
            if (_playOnEnable) play();
        }

        public void play() => playWithTarget(gameObject);

        public void playWithVolume(float volume) {
            this.volume = volume;
            play();
        }

        /// <summary>Plays with the volume at the target's distance from the listener, when set to.</summary>
        public void playWithTarget(GameObject target) {
            this.target = target;
            playing = true;
            fadeOutStartedAt = -1;
            if (!source) {
                source = gameObject.AddComponent<AudioSource>();
                source.loop = true;
            }
            source.clip = _sound.clip;
            refresh();
        }

        public void setVolume(float volume) {
            this.volume = volume;
            refresh();
        }

        public void stop() {
            playing = false;
            if (source) source.Stop();
        }

        /// <summary>Lowers the volume to nothing over the sound's fade out time, then stops.</summary>
        public void fadeOut() {
            if (playing && fadeOutStartedAt < 0) fadeOutStartedAt = Time.time;
            refresh();
        }

        public void Update() => refresh();

        void refresh() {
            if (!playing) return;
            if (!AudioSettings.audioEnabled(_sound.type).value) {
                source.Stop();
                return;
            }
            var fade = fadeOutStartedAt < 0 ? 1
                : _sound.fadeOutSeconds <= 0 ? 0
                : 1 - (Time.time - fadeOutStartedAt) / _sound.fadeOutSeconds;
            if (fade <= 0) {
                stop();
                return;
            }
            var distance = _volumeFromDistance && target ? _sound.volumeAt(target.transform.position) : 1;
            source.volume = _sound.volume * volume * distance * fade;
            if (!source.isPlaying) source.Play();
        }
    }
}
