using JetBrains.Annotations;
using UnityEngine;

namespace Assets.modules.module_sounds
{
    /// <summary>
    /// A sound that loops until it is stopped (an engine, a fire, a water cannon), set up in the editor and played by
    /// <see cref="ContinuousSoundPlayer"/>.
    /// </summary>
    [CreateAssetMenu(menuName = "Sounds/Continuous Sound Info")]
    public class ContinuousSoundInfo : ScriptableObject {
        [SerializeField, NotNull] AudioClip _clip;
        [SerializeField, Range(0, 1)] float _volume = 1;
        [SerializeField] AudioType _type = AudioType.Sound;
        [SerializeField] float _fadeOutSeconds = 0.5f;
        [SerializeField, NotNull] AnimationCurve _distanceCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);
        [SerializeField] float _maxDistance = 20;

        public AudioClip clip => _clip;
        public float volume => _volume;
        public AudioType type => _type;
        public float fadeOutSeconds => _fadeOutSeconds;

        public float volumeAt(Vector3 position) => calculateVolume(position, _distanceCurve, _maxDistance);

        /// <summary>
        /// The volume of a sound at the position as the audio listener hears it: the curve at the listener's distance
        /// (in the x-y plane) divided by maxDistance, 0 at the listener and 1 from maxDistance on. Full volume when there
        /// is no listener to measure from.
        /// </summary>
        public static float calculateVolume(Vector3 position, AnimationCurve curve, float maxDistance) {
            var listener = FindObjectOfType<AudioListener>();
            if (!listener) return 1;
            var distance = Vector2.Distance(listener.transform.position, position);
            return Mathf.Clamp01(curve.Evaluate(Mathf.Clamp01(distance / maxDistance)));
        }
    }
}
