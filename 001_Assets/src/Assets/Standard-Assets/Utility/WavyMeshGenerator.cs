/*
 * Builds a mesh that spans a row of Ferr2D paths and maps normalized coordinates onto the same
 * surface. On enable, generate samples every path at the same fractions of its length, fills each
 * gap between neighbouring paths with rows of points whose height follows curveZ, and joins
 * neighbouring columns into triangles. normalizedToGlobal reuses the per-path length tables built
 * there and calls init first so that they exist. On disable the mesh is destroyed and all cached
 * data is dropped, so the next enable builds everything again.
 */
using System.Collections.Generic;
using com.beltelor.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Utils {
	[RequireComponent(typeof(MeshFilter))]
	[ExecuteInEditMode]
	public class WavyMeshGenerator : MonoBehaviour, IMB_OnEnable, IMB_OnDisable {
		public float intervalX = 1;
		public int segmentsZ = 5;

		public Vector2 textureScale = Vector2.one;
		public AnimationCurve curveZ = AnimationCurve.EaseInOut(0, 0, 1, 1);
		public float angleThreshold = 5;

		[NotNull, com.beltelor.TLPLib.validations.NonEmpty]
		public Ferr2D_Path[] lines;

		List<Vector3> nodes;
		List<Vector2> uvs;
		List<int> triangles;
		float[][] lengths;
		bool inited;

		Mesh mesh;

		public void OnEnable() {
			init();
		}

		public void OnDisable() {
			Destroy(mesh);

			nodes = null;
			uvs = null;
			triangles = null;
			lengths = null;
			inited = false;
		}

		void init() {
			if (inited) return;
			inited = true;

			generate();
		}

		void generate() {
			MeshFilter f = GetComponent<MeshFilter>();
			// Fewer than two paths leave no strip to fill, so no mesh is built and the filter is
			// left as it was.
			if (lines.Length < 2) {
				return;
			}

			nodes = new List<Vector3>();
			uvs = new List<Vector2>();
			triangles = new List<int>();

			float totalLength = calcLength(lines[0].pathVerts);
			// The column count comes from the first path only; for example, a length of 10 with
			// intervalX 1 gives 12 segments, which is 13 columns at fractions 0, 1/12 and so on up
			// to 1.
			int segmentCount = Mathf.CeilToInt(totalLength / intervalX) + 2;

			lengths = new float[lines.Length][];
			for (int i = 0; i < lines.Length; i++) {
				List<Vector2> verts = lines[i].pathVerts;
				// Each table holds the running length at every vertex divided by the path's total;
				// for example, vertices 3 and then 1 units apart give 0, 0.75 and 1.
				float[] floats = lengths[i] = new float[verts.Count];
				float length = 0;
				floats[0] = 0;
				for (int j = 0; j < verts.Count - 1; j++) {
					float len = Vector2.Distance(verts[j], verts[j + 1]);
					length += len;
					floats[j + 1] = length;
				}
				for (int j = 0; j < verts.Count; j++) {
					floats[j] /= length;
				}
				// The last entry sits just above 1 so that a fraction of exactly 1 still falls
				// inside the final segment during the search in getPoint.
				floats[verts.Count - 1] = 1.000001f;
			}

			float z = lines[0].transform.position.z;

			for (int i = 0; i <= segmentCount; i++) {
				float percentage = (float) i / segmentCount;
				for (int j = 0; j < lines.Length - 1; j++) {
					// current path
					Vector3 a = lines[j].transform.TransformPoint(getPoint(lines[j].pathVerts, lengths[j], percentage));
					// next path
					Vector3 b = lines[j + 1].transform.TransformPoint(getPoint(lines[j + 1].pathVerts, lengths[j + 1], percentage));
					// Strips after the first skip row 0 because it equals the last row of the
					// strip before, so each column holds segmentsZ * (lines.Length - 1) + 1 nodes.
					for (int k = j == 0 ? 0 : 1; k <= segmentsZ; k++) {
						float zPercentage = (float) k / segmentsZ;
						float azPos = Mathf.Lerp(a.y, b.y, curveZ.Evaluate(zPercentage));
						Vector3 abPos = Vector3.Lerp(a, b, zPercentage);
						abPos.y = azPos;

						nodes.Add(transform.InverseTransformPoint(abPos));
						// U grows with the fraction of the first path's length and V with the
						// world z offset from the first path, each scaled by textureScale.
						uvs.Add(new Vector2(totalLength * textureScale.x * percentage, (abPos.z - z) * textureScale.y));

						if (i == 0) continue;

						if (k != 0)
							makeQuad(triangles, nodes.Count - 2 - segmentsZ * ((lines.Length - 1)) - 1, nodes.Count - 2);
					}
				}
			}

			mesh = new Mesh();
			mesh.vertices = nodes.ToArray();
			mesh.triangles = triangles.ToArray();
			mesh.uv = uvs.ToArray();
			mesh.RecalculateNormals();
			// The mesh is hidden and not saved with the scene; OnDisable destroys it.
			mesh.hideFlags = HideFlags.HideAndDontSave;
			f.mesh = mesh;
		}

		/// <summary>
		/// Narrows a and b to the first segment whose end, allowing a small tolerance, is not below
		/// t. It then passes that segment and the fraction of t inside it to
		/// Ferr2D_Path.HermiteGetPt.
		/// </summary>
		static Vector3 getPoint(List<Vector2> verts, float[] floats, float t) {
			// Binary search for the range
			int a = 0;
			int b = floats.Length - 2;

			while (a < b) {
				int c = (a + b) / 2;

				if (floats[c + 1] + 0.000001f < t) {
					a = c + 1;
				} else {
					b = c;
				}
			}

			return Ferr2D_Path.HermiteGetPt(verts, a, (t - floats[a]) / (floats[a + 1] - floats[a]),
				false, 0f, 0f);
		}

		public Vector3 normalizedToGlobal(float x, float y) {
			init();
			// Scales y over the gaps between paths; for example, with three paths a y of 0.75
			// gives gap 1 at its halfway point, and values past either end clamp to the first or
			// last gap.
			float yPos = y * (lines.Length - 1);
			int index = Mathf.FloorToInt(yPos);
			yPos -= index;

			if (index < 0) {
				index = 0;
				yPos = 0;
			} else if (index >= lines.Length - 1) {
				index = lines.Length - 2;
				yPos = 1;
			}

			int i = index;
			x = Mathf.Clamp01(x);
			Vector3 a = lines[i].transform.TransformPoint(getPoint(lines[i].pathVerts, lengths[i], x));
			Vector3 b = lines[i + 1].transform.TransformPoint(getPoint(lines[i + 1].pathVerts, lengths[i + 1], x));

			yPos = Mathf.Clamp01(yPos);
			float azPos = Mathf.Lerp(a.y, b.y, curveZ.Evaluate(yPos));
			Vector3 abPos = Vector3.Lerp(a, b, yPos);
			abPos.y = azPos;

			// The result is in world space, unlike the mesh nodes, which are converted to local
			// space.
			return abPos;
		}

		void addPart(Ferr2D_Path pathA, Ferr2D_Path pathB, int segments, float width) {
			List<Vector2> aVerts = pathA.pathVerts;
			float aLength = calcLength(aVerts);

			List<Vector2> bVerts = pathB.pathVerts;
			float bLength = calcLength(bVerts);

			int aSegment = 0;
			float aSegmentPercentage = 0;

			int bSegment = 0;
			float bSegmentPercentage = 0;

			float aZPos = pathA.transform.position.z;
			float bZPos = pathB.transform.position.z;
			float lineLength = Mathf.Abs(aZPos - bZPos);

			for (int s = 0; s <= segments; s++) {
				float percentage = (float) s / segments;

				float aPct = calcPercentage(aVerts, aLength, ref aSegment, ref aSegmentPercentage, percentage);
				float bPct = calcPercentage(bVerts, bLength, ref bSegment, ref bSegmentPercentage, percentage);

				Vector3 a = pathA.transform.TransformPoint(Ferr2D_Path.HermiteGetPt(aVerts, aSegment, aPct, false, 0f, 0f));
				Vector3 b = pathB.transform.TransformPoint(Ferr2D_Path.HermiteGetPt(bVerts, bSegment, bPct, false, 0f, 0f));

				for (int k = 0; k <= segmentsZ; k++) {
					float zPercentage = (float) k / segmentsZ;
					float azPos = Mathf.Lerp(a.y, b.y, curveZ.Evaluate(zPercentage));
					Vector3 abPos = Vector3.Lerp(a, b, zPercentage);
					abPos.y = azPos;

					nodes.Add(transform.InverseTransformPoint(abPos));
					uvs.Add(new Vector2(width * textureScale.x * percentage, lineLength * textureScale.y * zPercentage));

					if (s == 0) continue;
					if (k == 0) continue;

					makeQuad(triangles, nodes.Count - segmentsZ - 3, nodes.Count - 2);
				}
			}
		}

		/// <summary>
		/// Advances segment while t lies beyond its end and carries the segment's start fraction in
		/// segmentPercentage, so repeated calls must pass a t that never decreases; past the last
		/// segment it stops with a fraction of 0.
		/// </summary>
		static float calcPercentage(List<Vector2> verts, float len, ref int segment, ref float segmentPercentage, float t) {
			float aSegmentPct = (t - segmentPercentage) / (Vector2.Distance(verts[segment], verts[segment + 1]) / len);

			// Find the segment the current path position is on.
			while (aSegmentPct > 1) {
				// Figure out in % how much the segment occupies given the length of the current path
				segmentPercentage += Vector2.Distance(verts[segment], verts[segment + 1]) / len;
				segment++;

				if (segment <= verts.Count - 2) {
					aSegmentPct = (t - segmentPercentage) / (Vector2.Distance(verts[segment], verts[segment + 1]) / len);
					continue;
				}
				aSegmentPct = 0;
				break;
			}
			return aSegmentPct;
		}

		float calcLength(List<Vector2> verts) {
			float length = 0;
			for (int i = 0; i < verts.Count - 1; i++)
				length += Vector2.Distance(verts[i], verts[i + 1]);
			return length;
		}

		void makeQuad(List<int> triangles, int startIndex) {
			triangles.Add(startIndex + 0);
			triangles.Add(startIndex + 1);
			triangles.Add(startIndex + 2);
			triangles.Add(startIndex + 1);
			triangles.Add(startIndex + 3);
			triangles.Add(startIndex + 2);
		}

		/// <summary>
		/// Adds two triangles joining two neighbouring rows: startIndex1 and the node after it on
		/// one side, startIndex2 and the node after it on the other.
		/// </summary>
		void makeQuad(List<int> triangles, int startIndex1, int startIndex2) {
			triangles.Add(startIndex1);
			triangles.Add(startIndex1 + 1);
			triangles.Add(startIndex2 + 0);

			triangles.Add(startIndex1 + 1);
			triangles.Add(startIndex2 + 1);
			triangles.Add(startIndex2 + 0);

		}


		void drawX(Vector2 point, float size, Color color, float duration) {
			Debug.DrawLine(new Vector3(point.x - size, point.y - size), new Vector3(point.x + size, point.y + size), color, duration);
			Debug.DrawLine(new Vector3(point.x + size, point.y - size), new Vector3(point.x - size, point.y + size), color, duration);
		}
	}
}
