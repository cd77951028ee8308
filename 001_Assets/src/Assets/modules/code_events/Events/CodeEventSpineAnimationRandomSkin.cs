/*
 * On each event, picks one skin from the inspector list and applies it to a new skeleton built
 * from the assigned animation's skeleton data.
 */
using System;
using AdvancedInspector;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.validations;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.modules.code_events.Events {
  [AddComponentMenu("")]
  public class CodeEventSpineAnimationRandomSkin : CodeEvent {
    [Serializable]
    class SkinField {
      [SpineSkin(dataField : nameof(CodeEventSpineAnimationRandomSkin.spineAnimation))]
      public string name;
    }
    [SerializeField] private SkeletonAnimation spineAnimation;
    [SerializeField, NonEmpty, Expandable(AlwaysExpanded = true), Collection(AlwaysExpanded = true)]
    private SkinField[] skins;
    public override void onEvent() {
      // The body runs once for each value that skins.random() yields, so nothing changes if it
      // yields none.
      foreach (var skin in skins.random()) {
        var data = spineAnimation.skeleton.data;
        // Rebuilding the skeleton from its data makes the chosen skin start on a fresh skeleton
        // instead of on the previous skin's state.
        spineAnimation.skeleton = new Skeleton(data);
        spineAnimation.skeleton.SetSkin(skin.name);
      }
    }
  }
}
