/*
 * Tints every slot named in targetSlot with one color at start, then runs the renderer's
 * LateUpdate once so the mesh is rebuilt with the new colors immediately.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine
{
    [RequireComponent(typeof(SkeletonRenderer))]
    public class SpineMultipleSlotColor : MonoBehaviour
    {
        public Color color = Color.white;
        [SpineSlot]
        public string[] targetSlot;

        void Start()
        {
            var skeleton = GetComponent<SkeletonRenderer>();
            foreach (var slot in targetSlot)
            {
                skeleton.skeleton.FindSlot(slot).SetColor(color);
            }
            skeleton.LateUpdate();
        }
    }
}
