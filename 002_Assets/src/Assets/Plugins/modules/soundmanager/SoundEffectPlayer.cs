using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.modules.module_sounds
{
    /// <summary>Plays its sound for something that happens at a position, at the volume that position is given.</summary>
    public class SoundEffectPlayer : MonoBehaviour {
        /// <summary>The volume for a sound at a position: full everywhere unless the level sets its own rule.</summary>
        public static Func<Vector3, float> volumeFromPosition = _ => 1f;

        [NotNull] public SoundInfo sound;

        public void playAtPosition(Vector3 position) => sound.play(volumeFromPosition(position));
    }
}
