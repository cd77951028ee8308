using JetBrains.Annotations;
using UnityEngine;

namespace Assets.modules.module_sounds
{
    /// <summary>
    /// On an object with no sprite renderer of its own: the sprite whose sound it makes when the car hits it (the
    /// level sets its hit sounds per sprite).
    /// </summary>
    public class SpriteSoundReference : MonoBehaviour {
        [NotNull] public Sprite sprite;
    }
}
