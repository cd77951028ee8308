/*
 * Keeps a SkeletonAnimation enabled only while its object is being rendered. OnWillRenderObject
 * re-enables it and sets a flag. LateUpdate disables it if no render has happened since the
 * previous LateUpdate, then clears the flag.
 */
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine {
  [RequireComponent(typeof(SkeletonAnimation))]
  public class SpineAnimateOnlyVisible : MonoBehaviour {
    bool render = true;
    SkeletonAnimation skeletonAnimation;

    void Start() {
      skeletonAnimation = GetComponent<SkeletonAnimation>();
    }

    void LateUpdate() {
      if (!render) {
        skeletonAnimation.enabled = false;
      }

      render = false;
    }

    void OnWillRenderObject() {
      skeletonAnimation.enabled = true;
      render = true;
    }
  }
}
