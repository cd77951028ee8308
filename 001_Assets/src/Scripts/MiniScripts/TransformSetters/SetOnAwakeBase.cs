/*
 * Applies one serialized Vector3 to the target Transform by calling the subclass's mutate from
 * Awake, so it runs once per component instance.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.TransformSetters
{
    public abstract class SetTransformOnAwakeBase : MonoBehaviour, IMB_Awake
    {
        [SerializeField] protected Transform target;
        [SerializeField] protected Vector3 value;
        
        protected abstract void mutate();
        public void Awake() => mutate();
    }
}
