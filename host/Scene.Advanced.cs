using System.Collections.Generic;
using System.Linq;
using Assets.Code;
using Assets.Code.Screens.Bindings;
using com.beltelor.TLPLib.Data;

namespace Host {
  /// <summary>What the advanced flavour's worlds hold beyond the others': they are advanced worlds, each level with
  /// its two achievements (a time to beat, backflips to do), and the trials HUD has its three small stars.</summary>
  public static partial class Scene {
    /// <summary>The seconds a level of an advanced world is to be finished within, for its first achievement.</summary>
    public const int advancedTime = 60;

    static void advanced(WorldBinding world) {
      set(world, "_advancedMode", true);
      set(world, "achievements", world.getAllLevelLabels().Select(label => {
        var scene = new RuntimeSceneRef();
        set(scene, "_scenePath", (string) label);
        return new WorldBinding.LevelAchievments {
          sceneRef = scene,
          achievement1 = new WorldBinding.Achievment { type = WorldBinding.AchievementType.TIME, value = advancedTime },
          achievement2 = new WorldBinding.Achievment { type = WorldBinding.AchievementType.BACKFLIPS, value = 1 }
        };
      }).ToList());
      var ui = world.playUIPrefab;
      set(ui, "stars", Enumerable.Range(1, 3).Select(n =>
        (SmallStarBinding) prefab(typeof(SmallStarBinding), "star" + n, ui.transform)).ToArray());
    }
  }
}
