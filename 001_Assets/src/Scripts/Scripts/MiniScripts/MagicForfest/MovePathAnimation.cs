using System.Collections;
using AdvancedInspector;
using JetBrains.Annotations;
using com.beltelor.TLPLib;
using UnityEngine;
using UnityEngine.Events;
using com.beltelor.TLPLib.Components.Interfaces;
using Assets.modules.code_events.Events;

namespace Assets.MiniScripts.MagicForfest
{
    public class MovePathAnimation : MonoBehaviour, IMB_OnEnable
    {
        [SerializeField] private float speed = 2.5f;
        [SerializeField] private bool loop = true;

        [SerializeField]
        private bool accelerate = false;

        [Inspect("useAcceleration")]
        [SerializeField] private float acceleration = 1;

        [SerializeField] private Transform[] Path;
        [SerializeField, NotNull, CreateDerived] private CodeEvent[] onCompleteCodeEvents = CodeEvent.empty;

        [SerializeField]
        private UnityEvent onComplete;

        private bool completed = false;
        bool useAcceleration => accelerate;

        private int i = 0; //el que es

        public void OnEnable()
        {
            // Each enable starts a new run; i and completed are kept, so a finished path does not
            // restart.
            StartCoroutine(Move()); //speda coroutin
        }

        /// <summary>
        /// Increase the counter jump to the next.
        /// if the counter is greater than the size of the array reset to zero and the object change the direction to the begin
        /// </summary>
        /// <returns> IEnumerator return advance in the path</returns>
        private IEnumerator Move()
        {
            float currentAcceleration = acceleration;
            // Checking enabled ends the loop once the component is disabled.
            while (!completed && enabled) //enabled have to be the last
            {
                if (accelerate)
                    currentAcceleration += acceleration * Time.deltaTime;

                float step = accelerate ? speed * currentAcceleration * Time.deltaTime : speed * Time.deltaTime;

                // Path needs at least one point.
                transform.position =
                    Vector3.MoveTowards(transform.position, Path[i].position, step); //move egt (object position , next gameObject position , speed)

                // MoveTowards lands exactly on the target once within step, so this equality is
                // reached.
                if (transform.position == Path[i].position) //if object in the position of the next path
                {
                    i++; //change the point
                    // With loop on, i wraps here, so the completion block below only runs when
                    // loop is off.
                    if (loop == true && i >= Path.Length) i = 0;
                }


                if (i >= Path.Length) //end of the path
                {
                    if (!completed)
                    {
                        completed = true;
                        if (onComplete != null) onComplete.Invoke();
                        if(onCompleteCodeEvents != null) 
                            onCompleteCodeEvents.invoke();
                    }
                }

                yield return null;
            }
        }
    }
}
