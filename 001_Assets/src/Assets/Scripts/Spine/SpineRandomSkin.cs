/*
 * At start, swaps in a new Skeleton built from the same skeleton data and sets a random skin on
 * it. The skin is drawn from index 1 up to Count - 1, so the first listed skin is never chosen.
 */
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine
{
    [RequireComponent(typeof(SkeletonAnimation))]
    public class SpineRandomSkin: MonoBehaviour
    {
        void Start()
        {
            var skeleton = GetComponent<SkeletonAnimation>();
            var skins = skeleton.skeleton.data.skins;
            var skinIndex = Random.Range(1, skins.Count);

            var skeletonData = skeleton.skeleton.data;
            skeleton.skeleton = new global::Spine.Skeleton(skeletonData);
            skeleton.skeleton.SetSkin(skins.Items[skinIndex]);
        }
    }
}
