/*
 * Tests Ferr2D terrain helpers: one terrain copying its material to others, and WavyMeshGenerator
 * building a mesh across terrain lines at different depths. The helpers make flat lines at a
 * chosen depth and height, and a generator at x 1 with four segments between lines. Tests then
 * check vertex counts, positions, uvs and the normalized-to-global mapping.
 */
using System.Collections.Generic;
using Assets.Code.Utils;
using Assets.MiniScripts.MadMax;
using UnityEngine;
using Xunit;

namespace Game.Tests.LevelScripts {
  public class TerrainHelperTests : EngineTest {
    [Fact]
    public void terrainGivesItsMaterialToTheOthersOnStart() {
      var material = ScriptableObject.CreateInstance<Ferr2DT_TerrainMaterial>();
      var others = new[] { new GameObject("a").AddComponent<Ferr2DT_PathTerrain>(), new GameObject("b").AddComponent<Ferr2DT_PathTerrain>() };
      var go = inactive("main");
      add<ChangeOtherFerrMaterials>(go, ("terrains", others));
      set(go.GetComponent<Ferr2DT_PathTerrain>(), "terrainMaterial", material);
      go.SetActive(true);
      frames(1);
      Assert.All(others, t => Assert.Same(material, t.TerrainMaterial));
    }

    /// <summary>
    /// A horizontal line from x 0 to 10 at height y, placed at depth z.
    /// </summary>
    static Ferr2D_Path line(float z, float y) {
      var path = new GameObject("line").AddComponent<Ferr2D_Path>();
      path.transform.position = new Vector3(0, 0, z);
      path.pathVerts = new List<Vector2> { new Vector2(0, y), new Vector2(10, y) };
      return path;
    }

    static WavyMeshGenerator wavy(params Ferr2D_Path[] lines) {
      var go = inactive("wavy");
      go.transform.position = new Vector3(1, 0, 0);
      var generator = add<WavyMeshGenerator>(go, ("lines", lines), ("segmentsZ", 4));
      go.SetActive(true);
      return generator;
    }

    // Job 58: a wavy mesh fills the strip between two terrain lines, rising along the curve from one to the other
    [Fact]
    public void wavyMeshFillsTheStripBetweenTheLines() {
      var generator = wavy(line(0, 0), line(10, 5));
      var mesh = generator.GetComponent<MeshFilter>().mesh;
      var vertices = mesh.vertices;
      // 13 columns of 5 vertices (four segments plus one), and 12 by 4 quads of two triangles, or
      // 6 indices each.
      Assert.Equal(13 * 5, vertices.Length);
      Assert.Equal(12 * 4 * 6, mesh.triangles.Length);
      Assert.Equal(vertices.Length, mesh.normals.Length);
      // Vertices are relative to the generator at x 1, so the line's start at x 0 sits at local x
      // -1.
      near(new Vector3(-1, 0, 0), vertices[0]);
      near(new Vector3(4, 5 * 0.15625f, 2.5f), vertices[6 * 5 + 1]);
      near(new Vector3(9, 5, 10), vertices[vertices.Length - 1]);
      near(new Vector2(5, 2.5f), mesh.uv[6 * 5 + 1]);
      // Half and half maps to the world midpoint, while (3, 2) lands on the far corner (10,5,10),
      // as if clamped.
      near(new Vector3(5, 2.5f, 5), generator.normalizedToGlobal(0.5f, 0.5f));
      near(new Vector3(10, 5, 10), generator.normalizedToGlobal(3, 2));
    }

    [Fact]
    public void wavyMeshNeedsTwoLinesAndIsRebuiltWhenEnabledAgain() {
      var single = wavy(line(0, 0));
      // With a single line no mesh is built.
      Assert.Null(single.GetComponent<MeshFilter>().mesh);

      var generator = wavy(line(0, 0), line(5, 1), line(10, 5));
      var filter = generator.GetComponent<MeshFilter>();
      var first = filter.mesh;
      Assert.Equal(13 * 9, first.vertexCount);
      // With three lines, a second coordinate of 0.5 lands on the middle line, at z 5 and height
      // 1.
      near(new Vector3(10, 1, 5), generator.normalizedToGlobal(1, 0.5f));
      // Disabling destroys the mesh by the next frame, and enabling builds a new one with the same
      // 13 * 9 vertices.
      generator.enabled = false;
      frames(1);
      Assert.True(first == null);
      generator.enabled = true;
      Assert.NotSame(first, filter.mesh);
      Assert.Equal(13 * 9, filter.mesh.vertexCount);
    }
  }
}
