/*
 * A light (or, when negativeLight is set, a darkening) source whose falloff feeds receivers'
 * static light through BlockLightManager. It registers there while enabled.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.Blocks
{
	public class BlockLightSource : MonoBehaviour, IMB_OnEnable, IMB_OnDisable {
		[SerializeField, FormerlySerializedAs("lightDistance")] private float _lightDistance;
		[SerializeField] private bool negativeLight;
		public float lightDistance => _lightDistance;

		public float calculate(
			float distance
		) {
			// Linear falloff. Distance 2 with _lightDistance 8 gives 0.75, and anything at or
			// beyond _lightDistance gives 0.
			var brightness = Mathf.Clamp01(1f - distance / _lightDistance);
			return negativeLight ? -brightness : brightness;
		}

		public void OnEnable() => BlockLightManager.addLightSource(this);
		public void OnDisable() => BlockLightManager.removeLightSource(this);
	}
}
