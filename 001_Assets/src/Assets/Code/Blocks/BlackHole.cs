/*
 * Marker component whose enable and disable calls add it to and remove it from one shared static
 * tracker, so other code can find the active black holes.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  public class BlackHole : MonoBehaviour, IMB_OnEnable, IMB_OnDisable {
    public void OnEnable() => instances.onEnable(this);
    public void OnDisable() => instances.onDisable(this);

    public static readonly ActiveInstanceTracker<BlackHole> instances =
      new ActiveInstanceTracker<BlackHole>();
  }
}
