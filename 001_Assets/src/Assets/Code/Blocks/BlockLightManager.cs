/*
 * Computes a light level for block sprites from two parts and recolours the sprites near the
 * player each frame. Receivers and sources register in static sets when enabled. Adding a
 * receiver, or adding or removing a source, recomputes the static part: the sum of every source's
 * contribution, stored on the receiver. Update finds the player's car transform on first use,
 * collects receivers within renderDistance of it, and has each one recolour itself from the
 * gradient. blockLightsCache is one shared scratch list, refilled by each range query before it is
 * read.
 */
using System.Collections.Generic;
using Assets.Code;
using Assets.Code.Screens;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using JetBrains.Annotations;

namespace Code.Blocks {

	public class BlockLightManager : MonoBehaviour, IMB_Update, IMB_OnDisable {
		[SerializeField] private Gradient colorGradient = new Gradient();
		[SerializeField] private float renderDistance;
		[SerializeField] private float lightDistance;
		[Range(0.0f, 1.0f)] public float globalLightValue;
		[HideInInspector] private static readonly HashSet<BlockLightReceiver> blockLights = new HashSet<BlockLightReceiver>();
		[HideInInspector] private static readonly HashSet<BlockLightSource> lightSources = new HashSet<BlockLightSource>();
		[HideInInspector] private static readonly List<BlockLightReceiver> blockLightsCache = new List<BlockLightReceiver>();
		[HideInInspector] private static Option<Transform> maybePlayerTransform = Option<Transform>.None;

		public static void addBlockLight(BlockLightReceiver bl) {
			blockLights.Add(bl);
			refreshStaticLighting(bl);
		}

		public static void removeBlockLight(BlockLightReceiver bl) {
			blockLights.Remove(bl);
		}

		public static void addLightSource(BlockLightSource bls) {
			lightSources.Add(bls);
			lightSourceChanged(bls);
		}

		public static void removeLightSource(BlockLightSource bls) {
			lightSources.Remove(bls);
			lightSourceChanged(bls);
		}

		/// <summary>
		/// The source is already added to or removed from the set before this runs, so a removed
		/// source no longer counts in the recomputed totals.
		/// </summary>
		private static void lightSourceChanged(BlockLightSource bls) {
			blocksLightsWithinDistance(bls.transform.position, bls.lightDistance, blockLightsCache);
			foreach (var blockLight in blockLightsCache)
				refreshStaticLighting(blockLight);
		}

		/// <summary>
		/// The range test uses only x and y, and the boundary is inclusive: with radius 5 (r2 =
		/// 25), a receiver at dx 3, dy 4 has dist2 = 25 and is included.
		/// </summary>
		private static void blocksLightsWithinDistance(Vector3 center, float radius, List<BlockLightReceiver> results) {
			results.Clear();
			var r2 = radius * radius;
			foreach (var blRec in blockLights) {
				var vector3 = blRec.transform.position;
				var dx = vector3.x - center.x;
				var dy = vector3.y - center.y;
				var dist2 = dx * dx + dy * dy;
				if (dist2 <= r2) results.Add(blRec);
			}
		}

		/// <summary>
		/// This uses full 3D distance, unlike the planar range test. The sum can go negative when
		/// negative-light sources dominate.
		/// </summary>
		private static void refreshStaticLighting(BlockLightReceiver bl) {
			float computed = 0f;
			var position = bl.transform.position;
			foreach (var bls in lightSources) {
				computed += bls.calculate(Vector3.Distance(position, bls.transform.position));
			}
			bl.staticLightComputed = computed;
		}

		public void Update() {
			// The car may not exist yet, so the lookup repeats on every frame until it yields a
			// transform. After that the transform is cached.
			if (maybePlayerTransform.isNone)
				maybePlayerTransform = PlayScreen.carInstance.map(car => car.body.transform);

			foreach (var playerTransform in maybePlayerTransform) {
				var playerPosition = playerTransform.position;
				blocksLightsWithinDistance(playerPosition, renderDistance, blockLightsCache);

				foreach (var blockLight in blockLightsCache) {
					blockLight.colorBlockSprites(playerPosition, colorGradient, lightDistance, globalLightValue);
				}
			}
		}

		/// <summary>
		/// Clearing the cached transform makes the next Update after re-enabling look the car up
		/// again.
		/// </summary>
		public void OnDisable() => maybePlayerTransform = Option<UnityEngine.Transform>.None;
	}
}
