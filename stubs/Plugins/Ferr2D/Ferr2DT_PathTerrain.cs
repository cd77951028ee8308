// Stand-in for the Ferr2D terrain plugin: a terrain keeps the material set on it and the path beside it, and builds
// no mesh.
using UnityEngine;

public class Ferr2DT_TerrainMaterial : ScriptableObject { }

[RequireComponent(typeof(Ferr2D_Path))]
public class Ferr2DT_PathTerrain : MonoBehaviour {
  [SerializeField] Ferr2DT_TerrainMaterial terrainMaterial;

  public Ferr2DT_TerrainMaterial TerrainMaterial { get => terrainMaterial; set => terrainMaterial = value; }

  /// <summary>The path the terrain follows, on the same object.</summary>
  public Ferr2D_Path Path => GetComponent<Ferr2D_Path>();

  /// <summary>The height the terrain's fill reaches down to.</summary>
  public float fillY;

  /// <summary>Whether the terrain makes a collider along its path.</summary>
  public bool createCollider = true;

  public void ForceMaterial(Ferr2DT_TerrainMaterial material, bool force, bool recreate) => terrainMaterial = material;

  /// <summary>Would rebuild the terrain's mesh from its path: nothing is drawn here, the path is the terrain.</summary>
  public void Build(bool fullBuild) { }

  /// <summary>Sets the terrain up from its path: there is no mesh to build here.</summary>
  public void init() => Build(true);
}
