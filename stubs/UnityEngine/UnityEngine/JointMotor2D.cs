// Stand-in for UnityEngine.JointMotor2D: the speed a joint's motor drives at and the most force it may use.
using System;

namespace UnityEngine {
  [Serializable]
  public struct JointMotor2D {
    [SerializeField] float m_MotorSpeed, m_MaximumMotorTorque;

    public float motorSpeed { get => m_MotorSpeed; set => m_MotorSpeed = value; }
    public float maxMotorTorque { get => m_MaximumMotorTorque; set => m_MaximumMotorTorque = value; }
  }
}
