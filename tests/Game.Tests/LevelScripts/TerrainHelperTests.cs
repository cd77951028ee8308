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
  }
}
