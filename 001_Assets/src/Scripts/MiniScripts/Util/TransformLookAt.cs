/*
 * Each frame, turns lookingObject toward either the assigned lookAt transform or a car's body,
 * depending on targetType.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using Assets.Code.Screens;

namespace Assets.MiniScripts.Util
{
    class TransformLookAt : MonoBehaviour,IMB_Update
    {
        public enum TargetType { Transform, Player}

        [SerializeField] TargetType targetType;
        [SerializeField, NotNull] Transform lookingObject;
        /// <summary>
        /// Shown in the inspector only while TargetTypeCheck returns true.
        /// </summary>
        [SerializeField, AdvancedInspector.Inspect("TargetTypeCheck")]
        Transform lookAt;

        public void Update()
        {
            // LookAt runs once per car, so with several cars the last one enumerated wins. With no
            // cars nothing rotates that frame, even in Transform mode.
            foreach (var car in PlayScreen.carInstance)
            {
                var tr = TargetTypeCheck() ? lookAt : car.body.transform;
                lookingObject.LookAt(tr);
            }

        }
        /// <summary>
        /// The new target has an effect only while targetType is Transform.
        /// </summary>
        public void ChangeTarget(Transform target)
        {
            lookAt = target;
        }

        bool TargetTypeCheck()
        {
            return (targetType == TargetType.Transform) ? true : false;
        }
    }
}
