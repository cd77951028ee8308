/*
 * On every enable, gives the Rigidbody2D one impulse whose x and y are drawn independently from
 * movementFrom to movementTo, then an impulse torque drawn from torqueFrom to torqueTo.
 */
using AdvancedInspector;
using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.MagicForfest
{
    /// <summary>
    /// The Script adds a random force and torque to the Rigidbody2D Component, attached to the same game Opbject. 
    /// </summary>
    public class RandomForceOnEnable : MonoBehaviour, IMB_Awake, IMB_OnEnable, IMB_OnDrawGizmosSelected
    {
        [SerializeField] Vector2 movementFrom;
        [SerializeField] Vector2 movementTo;

        [SerializeField] float torqueFrom;
        [SerializeField, Help(HelpType.Info, "Must have a Rigidbody2D component to work.")]
        float torqueTo;

        Rigidbody2D rBody;
        Vector3 startCord;

        public void Awake()
        {
            startCord = transform.position;
            // Looked up once; Awake runs before the first OnEnable, so the first enable already
            // sees it.
            rBody = gameObject.GetComponent<Rigidbody2D>();
        }

        public void OnEnable()
        {
            // Without a Rigidbody2D, enabling does nothing.
            if (rBody == null) return;

            var addExplosion = new Vector2(Random.Range(movementFrom.x, movementTo.x), Random.Range(movementFrom.y, movementTo.y));
            var torque = Random.Range(torqueFrom, torqueTo);
            rBody.AddForce(addExplosion, ForceMode2D.Impulse);

            // A drawn torque of exactly 0 skips AddTorque, so a torque range of 0 to 0 applies
            // force only.
            if (torque == 0) return;
            rBody.AddTorque(torque, ForceMode2D.Impulse);
        }

        public void OnDrawGizmosSelected()
        {
        }
    }
}
