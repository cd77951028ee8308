/*
 * Serializable prefab reference typed to LevelCoinsCounterView, assignable in the inspector.
 */
using System;
using com.beltelor.TLPLib.Data;

namespace Assets.Code.Currency {
  [Serializable]
  public class LevelCoinsCounterViewPrefab : TagPrefab<LevelCoinsCounterView> { }
}
