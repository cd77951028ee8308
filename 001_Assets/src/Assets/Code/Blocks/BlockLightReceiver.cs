/*
 * Holds one block's sprites and tints them. It registers with BlockLightManager while enabled,
 * which writes staticLightComputed. The manager calls colorBlockSprites each frame while the block
 * is within render range.
 */
using AdvancedInspector;
using com.beltelor.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {

	public class BlockLightReceiver : MonoBehaviour, IMB_OnDisable, IMB_OnEnable {
		[SerializeField, NotNull] private SpriteRenderer[] sprites;
		[SerializeField] private Color baseColor;

		[System.NonSerialized, Inspect, ReadOnly]
		public float staticLightComputed;
		[Inspect, ReadOnly]
		private float calculatedLight;

		public void OnEnable() => BlockLightManager.addBlockLight(this);
		public void OnDisable() => BlockLightManager.removeBlockLight(this);

		public void colorBlockSprites(Vector3 carPos, Gradient gradient, float lightDistance, float globalLightValue) {
			// The gradient colour is multiplied component-wise by baseColor.
			var computedColor = gradient.Evaluate(getGradientValue(carPos, lightDistance, globalLightValue)) * baseColor;
			foreach (var spriteRenderer in sprites) spriteRenderer.color = computedColor;
		}

		/// <summary>
		/// Example: lightDistance 10 and a planar distance of 4 give dynLight 0.6. With static 0.3
		/// and global 0.2, that adds 0.5 for a total of 1.1. The field keeps 1.1 for the inspector,
		/// and 1 is returned.
		/// </summary>
		private float getGradientValue(Vector3 lightSource, float lightDistance, float globalLightValue) {
			// Both points become Vector2, so z is ignored.
			var dist = Vector2.Distance(transform.position, lightSource);
			var dynLight = Mathf.Clamp01(1f - dist / lightDistance);
			calculatedLight = dynLight + Mathf.Max(0f, staticLightComputed + globalLightValue);
			return Mathf.Clamp01(calculatedLight);
		}
	}
}
