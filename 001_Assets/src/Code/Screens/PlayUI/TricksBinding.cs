/*
 * Serialized references to the trick effects: the container object, the wheelie tween, the back
 * and front flip effects, and a sound for each trick. TricksBindingOption wraps the binding as a
 * serializable optional field.
 */
using System;
using UnityEngine;
using JetBrains.Annotations;
using DG.Tweening;
using com.beltelor.TLPLib.unity_serialization;
using Assets.Code.Screens.Bindings;
using Assets.modules.module_sounds;

namespace Assets.Code.Screens.PlayUI {
  public class TricksBinding : MonoBehaviour {
    [NotNull] public GameObject container;
    public DOTweenAnimation wheelieAnim;
    public BackflipEffectBinding backFlipAnim;
    public BackflipEffectBinding frontFlipAnim;
    public SoundInfo backFlipSound;
    public SoundInfo frontFlipSound;
    public SoundInfo wheelieSound;
  }
  [Serializable] public class TricksBindingOption : UnityOption<TricksBinding> {}
}
