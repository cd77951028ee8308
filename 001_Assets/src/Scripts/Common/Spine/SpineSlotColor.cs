/*
 * Tints the single slot named targetSlot with color at start, then runs the renderer's LateUpdate
 * once so the mesh shows the new color immediately.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine
{
    [RequireComponent(typeof(SkeletonRenderer))]
    public class SpineSlotColor : MonoBehaviour
    {
        public Color color = Color.white;
        [SpineSlot]
        public string targetSlot;

        void Start()
        {
            var skeleton = GetComponent<SkeletonRenderer>();
            skeleton.skeleton.FindSlot(targetSlot).SetColor(color);
            skeleton.LateUpdate();
        }
    }
}
