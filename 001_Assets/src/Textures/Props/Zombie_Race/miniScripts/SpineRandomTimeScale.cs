/*
 * On each enable, sets the sibling SkeletonAnimation's timeScale to a random value in a range;
 * Awake caches the component first.
 */
using Spine.Unity;
using UnityEngine;
using com.beltelor.TLPLib.Components.Interfaces;

namespace Assets.Textures.Props.Zombie_Race.miniScripts {
    [RequireComponent(typeof(SkeletonAnimation))]
    class SpineRandomTimeScale : MonoBehaviour, IMB_Awake, IMB_OnEnable
    {
        /// <summary>
        /// x is the lower bound and y the upper, so the default gives speeds from 0.8 to 1.2.
        /// </summary>
        [SerializeField] private Vector2 random = new Vector2(0.8f, 1.2f);

        private SkeletonAnimation skeletonAnimation;

        public void OnEnable() {
            skeletonAnimation.timeScale = Random.Range(random.x, random.y);
        }

        public void Awake() {
            skeletonAnimation = gameObject.GetComponent<SkeletonAnimation>();
        }
    }
}
