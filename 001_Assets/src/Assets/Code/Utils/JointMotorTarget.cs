using com.beltelor.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// Turns a hinge joint towards a target angle with its motor, each physics step (e.g. the rider leaning on a bike).
  /// </summary>
  public class JointMotorTarget : MonoBehaviour, IMB_FixedUpdate {
    [NotNull] public HingeJoint2D joint;
    /// <summary>Degrees, as the joint's angle counts them.</summary>
    public float targetAngle;
    [SerializeField] float speedPerDegree = 10, maxSpeed = 500;

    public void FixedUpdate() {
      var motor = joint.motor;
      motor.motorSpeed = Mathf.Clamp((targetAngle - joint.jointAngle) * speedPerDegree, -maxSpeed, maxSpeed);
      joint.motor = motor;
      joint.useMotor = true;
    }
  }
}
