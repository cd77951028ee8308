/*
 * Captures six movement tuning values from a car into an inspector-serializable snapshot, and
 * writes them back onto the same or another car with apply.
 */
using System;
using UnityEngine;

namespace Assets.Code.Cars
{
  [Serializable]
  public class CarSpeedParameters
  {
    [SerializeField] private float maxSpeed;
    [SerializeField] private float wheelSpeed;
    [SerializeField] private float wheelForce;
    [SerializeField] private float forceRight;
    [SerializeField] private float rotationForce;
    [SerializeField] private Vector2 relativeForce;

    /// <summary>
    /// Copies the car's current values at construction time, so later changes on the car do not
    /// alter this snapshot's float and Vector2 fields.
    /// </summary>
    public CarSpeedParameters(Car car) {
      maxSpeed = car.maxSpeed;
      wheelSpeed = car.wheelSpeed;
      wheelForce = car.wheelForce;
      forceRight = car.forceRight;
      rotationForce = car.rotationForce;
      relativeForce = car.relativeForce;
    }

    public void apply(Car car) {
      car.maxSpeed = maxSpeed;
      car.wheelSpeed = wheelSpeed;
      // Wheel force is written through the car's setter method, while the other five values are
      // plain assignments.
      car.setWheelForce(wheelForce);
      car.forceRight = forceRight;
      car.rotationForce = rotationForce;
      car.relativeForce = relativeForce;
    }
  }
}
