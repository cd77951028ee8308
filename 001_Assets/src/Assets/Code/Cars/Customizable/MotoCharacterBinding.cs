/*
 * Exposes six rider transforms set in the inspector: head, body, and the upper and lower parts of
 * a leg and an arm. Each is marked required and is read-only from outside.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;
using JetBrains.Annotations;

namespace Assets.Code.Cars.Customizable {
/// <summary>
/// Representation of character on the moto.
/// </summary>
public class MotoCharacterBinding : MonoBehaviour {
  /// <summary>
  /// Only one leg and one arm are referenced, each split into an upper and a lower transform.
  /// </summary>
  [SerializeField, NotNull]
  private Transform _head;

  [SerializeField, NotNull]
  private Transform _upperLeg;

  [SerializeField, NotNull]
  private Transform _lowerLeg;

  [SerializeField, NotNull]
  private Transform _upperArm;

  [SerializeField, NotNull]
  private Transform _lowerArm;

  [SerializeField, NotNull]
  private Transform _body;

  public Transform head => _head;
  public Transform upperLeg => _upperLeg;

  public Transform lowerLeg => _lowerLeg;

  public Transform upperArm => _upperArm;

  public Transform lowerArm => _lowerArm;

  public Transform body => _body;
}
}
