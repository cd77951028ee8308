/*
 * Moves this object toward moveTo and fires afterReached and the code events on arrival. Arrival
 * means being inside a box of half-width bounds around the target, or, in time mode, exceeding
 * time seconds. Time mode interpolates linearly from the position captured in OnEnable. Speed mode
 * changes spd once per frame, either up by speed / acceleration or down by deceleration, clamped
 * at minimumSpeed, and steps with MoveTowards. OnEnable resets the per-run state, and Update does
 * nothing while moveTo is null.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using com.beltelor.TLPLib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Vector2 = UnityEngine.Vector2;

namespace Assets.MiniScripts.MagicForfest
{
    public class MoveTowardsAnimation : MonoBehaviour, IMB_OnEnable, IMB_Update
    {
        /// <summary>
        /// Half-width of the arrival box on each axis, in world units; see inBounds.
        /// </summary>
        [SerializeField] float bounds = 2;

        [Help(HelpType.Warning,
            "WARNING!!! This script is (a bit) broken and deprecated! DO NOT use it for the new things! If you really need its functionality please come to the developers so we can implement it properly!")]
        [SerializeField] private Transform moveTo;

        /// <summary>
        /// When true, the first arrival sets happened and Update stops for good; OnEnable does not
        /// clear it.
        /// </summary>
        [SerializeField] bool onlyOnce = true;
        [SerializeField, NotNull, CreateDerived] CodeEvent[] codeEvent = CodeEvent.empty;
        [SerializeField] UnityEvent afterReached;

        [Inspect("DontUseTimeAndDecelarate"), SerializeField] private float speed = 0;

        /// <summary>
        /// Speed mode adds speed / acceleration to spd every frame, unscaled by frame time: speed 2
        /// and acceleration 4 give +0.5 per frame, so spd is 5 after ten frames.
        /// </summary>
        [Inspect("DontUseTimeAndDecelarate"), SerializeField, Range(0.1f, 10000f), FormerlySerializedAs("accelaration"), Help(HelpType.Info, "Lower value = faster movement\nHigher value = slower movement")] private float acceleration = 0;
        [Inspect("Deceleration"), SerializeField] private float minimumSpeed = 0;
        [Inspect("Deceleration"), SerializeField] private float startingSpeed = 0;
        /// <summary>
        /// Subtracted from spd once per frame in deceleration mode; spd never goes below
        /// minimumSpeed in either speed mode.
        /// </summary>
        [Inspect("Deceleration"), SerializeField, Range(.0001f, 100)] float deceleration;
        [SerializeField] private bool useTime = false;

        [Inspect("DontUseTime"), SerializeField] private bool useDeceleration = false;
        [Inspect("UseTime"), SerializeField] private float time = 0;

        /// <summary>
        /// Seconds elapsed in time mode; it stays 0 in speed mode.
        /// </summary>
        private float curTime = 0;
        /// <summary>
        /// Current speed in units per second. It is reset to startingSpeed only in deceleration
        /// mode and otherwise keeps its value across enables.
        /// </summary>
        private float spd;

        private bool happened = false;

        /// <summary>
        /// Stops the events firing on every frame while inside the box. Each movement step clears
        /// it, so with onlyOnce off the events fire again after the object leaves and arrives
        /// again.
        /// </summary>
        private bool invoked = false;

        /// <summary>
        /// World position captured at enable; time mode interpolates from here.
        /// </summary>
        private Vector3 start;

        public void OnEnable()
        {
            if (useDeceleration)
                spd = startingSpeed;

            start = gameObject.transform.position;
            curTime = 0;

            if (acceleration == 0 && !useTime) com.beltelor.TLPLib.Logger.ILogExts.error(com.beltelor.TLPLib.Logger.Log.d, string.Format("Acceleration of {0} can't be 0", gameObject.name), null);
        }

        public void Update()
        {
            if (happened) return;

            if (moveTo != null)
            {
                // In speed mode curTime stays 0, so with a time of 0 or more only the box test can
                // end the motion.
                if (inBounds(bounds) || curTime > time)
                {
                    if (onlyOnce) happened = true;

                    if (invoked) return;
                    afterReached?.Invoke();
                    codeEvent.invoke();
                    invoked = true;
                }
                else
                {
                    if (useTime)
                    {
                        invoked = false;
                        curTime += Time.deltaTime;
                        // With time 2 and curTime 1, each axis sits halfway from start to moveTo.
                        // moveTo is read every frame, so a moving target is followed.
                        gameObject.transform.position = new Vector3(delta(moveTo.position.x, start.x) + start.x, delta(moveTo.position.y, start.y) + start.y,
                            delta(moveTo.position.z, start.z) + start.z);
                    }
                    else
                    {
                        // Zero acceleration halts speed mode entirely, deceleration included;
                        // OnEnable logs this case.
                        if (acceleration == 0f) return;
                        invoked = false;
                        spd += useDeceleration ? (-1 * deceleration) : (speed / acceleration);
                        if (spd <= minimumSpeed)
                            spd = minimumSpeed;
                        // MoveTowards never steps past moveTo.
                        gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, moveTo.position, spd * Time.deltaTime);
                    }
                }
            }
        }

        /// <summary>
        /// Offset for one axis, proportional to curTime / time.
        /// </summary>
        private float delta(float end, float start)
        {
            return ((end - start) * curTime) / time;
        }

        /// <summary>
        /// Axis-aligned box test, inclusive at the edges: bounds 2 with target x 10 accepts x from
        /// 8 to 12, and likewise for y and z.
        /// </summary>
        private bool inBounds(float bounds)
        {
            return inBoundsPoint(bounds, gameObject.transform.position.x, moveTo.position.x) &&
                   inBoundsPoint(bounds, gameObject.transform.position.y, moveTo.position.y) &&
                   inBoundsPoint(bounds, gameObject.transform.position.z, moveTo.position.z);
        }

        private bool inBoundsPoint(float bounds, float point, float moveToPoint)
        {
            return !(point < moveToPoint - bounds || point > moveToPoint + bounds);
        }


        /// <summary>
        /// These predicates only drive AdvancedInspector field visibility.
        /// </summary>
        private bool Deceleration() => useDeceleration && !useTime;
        private bool DontUseTime() => !useTime;
        private bool DontUseTimeAndDecelarate() => !useTime && !useDeceleration;
        private bool UseTime() => useTime;
    }
}
