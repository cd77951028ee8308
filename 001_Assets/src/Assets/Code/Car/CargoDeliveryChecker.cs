/*
 * Reports whether any 2D collider with the configured cargo tag overlaps a circle of checkRadius
 * around checkCenter. It also exposes a serialized coin multiplier, which defaults to 0.1, for
 * callers to read.
 */
using AdvancedInspector;
using System.Linq;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code
{
    [AdvancedInspector.AdvancedInspector(true)]
    public class CargoDeliveryChecker : MonoBehaviour, IMB_OnDrawGizmosSelected
    {
        [SerializeField] private Transform checkCenter;
        [SerializeField] private float checkRadius;
        [TextField(TextFieldType.Tag)]
        [SerializeField] string cargoTag;
        [SerializeField] float _coinMultiplierOnFailure = 0.1f;
        public float coinMultiplierOnFailure { get { return _coinMultiplierOnFailure; } }

        /// <summary>
        /// Each read runs a fresh physics overlap query, so the result reflects collider positions
        /// at that moment. It is false when no overlapping collider carries the tag.
        /// </summary>
        [Inspect]
        [ReadOnly]
        public bool hasCargo => Physics2D.OverlapCircleAll(checkCenter.position, checkRadius)
            .Any(c => c.gameObject.CompareTag(cargoTag));

        public void OnDrawGizmosSelected()
        {
        }
    }
}
