// Stand-in for the Ferr2D terrain plugin: a terrain keeps the material set on it and builds no mesh.
using UnityEngine;

public class Ferr2DT_TerrainMaterial : ScriptableObject { }

public class Ferr2DT_PathTerrain : MonoBehaviour {
  [SerializeField] Ferr2DT_TerrainMaterial terrainMaterial;

  public Ferr2DT_TerrainMaterial TerrainMaterial => terrainMaterial;

  public void ForceMaterial(Ferr2DT_TerrainMaterial material, bool force, bool recreate) => terrainMaterial = material;
}
