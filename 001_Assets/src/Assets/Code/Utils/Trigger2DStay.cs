using System.Collections.Generic;
using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// Tells whether something stays inside a trigger of this object (e.g. a boat's motor in the water).
  /// </summary>
  public class Trigger2DStay : MonoBehaviour, IMB_OnTriggerEnter2D, IMB_OnTriggerStay2D, IMB_OnTriggerExit2D {
    readonly HashSet<Collider2D> inside = new HashSet<Collider2D>();

    /// <summary>Whether a collider is inside the trigger now.</summary>
    public bool triggerActive => inside.Count > 0;

    public void OnTriggerEnter2D(Collider2D collision) => inside.Add(collision);
    public void OnTriggerStay2D(Collider2D collision) => inside.Add(collision);
    public void OnTriggerExit2D(Collider2D collision) => inside.Remove(collision);
  }
}
