using JetBrains.Annotations;
using UnityEngine;

namespace Assets.modules.module_sounds
{
    /// <summary>On a body the car can hit: the sound the hit makes, instead of the one for the sprite it shows.</summary>
    public class SoundOnCarCollision : MonoBehaviour {
        [NotNull] public SoundInfo sound;
    }
}
