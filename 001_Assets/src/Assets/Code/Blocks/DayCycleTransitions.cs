/*
 * Registers itself in a static tracker while enabled, so DayCycle can pick up its tween manager,
 * set its timescale and play or reverse it with the cycle; disabling it lets DayCycle stop and
 * drop that tween.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Tween.fun_tween.serialization.manager;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  public class DayCycleTransitions : MonoBehaviour, IMB_OnEnable, IMB_OnDisable {
    public static readonly ActiveInstanceTracker<DayCycleTransitions> active = new ActiveInstanceTracker<DayCycleTransitions>();

    [SerializeField, NotNull]
    FunTweenManager _funTweenManager;

    public void OnEnable() => active.onEnable(this);

    public void OnDisable() => active.onDisable(this);
  
    public FunTweenManager funTweenManager => _funTweenManager;
  }
}
