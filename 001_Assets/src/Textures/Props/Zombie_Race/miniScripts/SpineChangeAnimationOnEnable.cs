/*
 * Each time the object is enabled, picks a random name from animationNames. One frame later it
 * sets that name on the assigned SkeletonAnimation, or on one found on this object. If neither
 * exists, it logs an error with the hierarchy path.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using Spine.Unity;
using UnityEngine;

namespace Assets.Textures.Props.Zombie_Race.miniScripts
{
	class SpineChangeAnimationOnEnable : MonoBehaviour, IMB_OnEnable {
		public SkeletonAnimation skeletonAnimation;
		[SpineAnimation]
		public string[] animationNames;

		private string getRecursiveNames(Transform transform) 
			=> transform.parent == null
			? transform.gameObject.name
			: transform.gameObject.name + " <- " + getRecursiveNames(transform.parent);

		public void OnEnable() {
			if (!skeletonAnimation) {
				var newSa = gameObject.GetComponent<SkeletonAnimation>();
                if (newSa)
					WaitForNextFrame(newSa);
                else
				    Debug.LogError("No skeleton animation for : " + getRecursiveNames(gameObject.transform));
			}
			else
				WaitForNextFrame(skeletonAnimation);
		}
		
		private void WaitForNextFrame(SkeletonAnimation sa) {
			// Integer Random.Range excludes its upper bound, so the index runs from 0 to Length -
			// 1.
			ASync.NextFrame(this, () => sa.AnimationName = animationNames[Random.Range(0, animationNames.Length)]);
        }
	}
}
