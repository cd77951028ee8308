/*
 * Poses a rider's joints from the car's tilt. On each step the tilt picks one of three target
 * types, and every configured joint gets its target angle from that slot of its own targets array.
 */
using System;
using Assets.Code.Utils;
using AdvancedInspector;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.components {
    [AdvancedInspector.AdvancedInspector(true)]
    public class BikerJointSettings : CarComponent {
        [Serializable]
        [Expandable]
        class JointSetting {
            public JointMotorTarget joint;

            /// <summary>
            /// Indexed by the TargetType value, so each array needs at least three entries.
            /// </summary>
            [Collection(typeof(TargetType))] public float[] targets;

            [Inspect, ReadOnly, UsedImplicitly]
            float current => !joint || !joint.joint ? 0 : joint.joint.jointAngle;
        }

        [SerializeField] JointSetting[] joints;

        enum TargetType { NORMAL = 0, FORWARD = 1, BACK = 2 }

        void setJointTarget(TargetType type) {
            foreach (var jointSetting in joints) {
                jointSetting.joint.targetAngle = jointSetting.targets[(int) type];
            }
        }

        void fixedUpdate(float tilt) {
            // Tilt above 0.3 selects BACK and below -0.3 FORWARD, anything between selects NORMAL;
            // a tilt of 0.5 uses targets[2].
            setJointTarget(tilt > 0.3f ? TargetType.BACK : tilt < -0.3f ? TargetType.FORWARD : TargetType.NORMAL);
        }

        public override void fixedUpdate(Rigidbody2D body, float calculatedMaxSpeed, BaseCar.DriveMode driveMode,
            float tilt) {
            fixedUpdate(tilt);
        }
    }
}
