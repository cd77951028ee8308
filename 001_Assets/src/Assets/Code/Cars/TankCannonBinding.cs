/*
 * Holds inspector references to a tank's cannon and its target graphic, plus a minimum and maximum
 * rotation amount.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code {
  public class TankCannonBinding : MonoBehaviour {
    [NotNull] public Transform cannon;
    [NotNull] public GameObject cannonTargetGraphics;
    public float minRotateBy;
    public float maxRotateBy;
  }
}
