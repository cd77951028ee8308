using System.Collections.Generic;
using Code.Blocks;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.Cars {
  /// <summary>
  /// A floater on the car: a trigger that tells whether it is in a liquid (a <see cref="LiquidBlock"/> overlaps it).
  /// </summary>
  public class WaterFloatBoat : MonoBehaviour, IMB_OnTriggerEnter2D, IMB_OnTriggerExit2D, IMB_OnDisable {
    readonly HashSet<Collider2D> liquidsInside = new HashSet<Collider2D>();
    readonly IRxRef<bool> _inWater = RxRef.a(false);
    public IRxVal<bool> inWater => _inWater;

    public void OnTriggerEnter2D(Collider2D collision) {
      if (collision.GetComponentInParent<LiquidBlock>()) liquidsInside.Add(collision);
      _inWater.value = liquidsInside.Count > 0;
    }

    public void OnTriggerExit2D(Collider2D collision) {
      liquidsInside.Remove(collision);
      _inWater.value = liquidsInside.Count > 0;
    }

    public void OnDisable() {
      liquidsInside.Clear();
      _inWater.value = false;
    }
  }
}
