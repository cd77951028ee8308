/*
 * Extends the base car binding with advanced stats and an unlock star count, both set in the
 * inspector.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars
{
  public class AdvancedCarBinding : CarBinding
  {
    [SerializeField] private CarAdvancedStats _stats;
    [SerializeField] private int _unlockStars;

    public CarAdvancedStats stats => _stats;
    public int unlockStars => _unlockStars;
  }
}
