using JetBrains.Annotations;
using UnityEngine;

namespace Assets.modules.module_sounds
{
    /// <summary>
    /// On an object with no sprite renderer of its own, or on one of its children: the renderer whose current sprite
    /// gives the sound the object makes when the car hits it.
    /// </summary>
    public class SpriteRendererSoundReference : MonoBehaviour {
        [NotNull] public SpriteRenderer spriteRenderer;
    }
}
