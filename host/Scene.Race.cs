using Assets.Code;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.LevelFinish;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host {
  /// <summary>A world of races, which a test may make of a kids racer world (<see cref="race"/>) before the game starts:
  /// its finish screen is the race's (<see cref="LevelFinishedScreenRC"/>, a trophy and a share of the coins for each
  /// of the first three places) and each level has an opponent, a copy of the world's car that drives itself
  /// (<see cref="CarAutoPlay"/>) from the start.</summary>
  public static partial class Scene {
    public static void race(WorldBinding world) {
      var finish = (LevelFinishedScreenRC) prefab(typeof(LevelFinishedScreenRC), "_finishScreenPrefab", world.transform);
      grouped(finish);
      object trophies = new WinningBoxRc.Trophies();
      foreach (var (place, share) in new[] { ("_first", 100f), ("_second", 50f), ("_third", 25f) }) {
        object trophy = new WinningBoxRc.TrophyData();
        set(trophy, "_trophySprite", new Sprite { name = "trophy" + place });
        set(trophy, "_multiplierSprite", new Sprite { name = "multiplier" + place });
        set(trophy, "_percentFromCoinsReward", share);
        set(trophies, place, trophy);
      }
      set(get<WinningBoxRc>(finish, "winningBoxRc"), "_trophies", trophies);
      set(world, "_finishScreenPrefab", finish);
      foreach (var label in world.getAllLevelLabels()) {
        var name = (string) label;
        SceneContents.put(name, () => {
          var level = Scene.level(name, levelPlaceholders);
          var opponent = Object.Instantiate(world.carPhysics, level.transform);
          opponent.name = "opponent";
          opponent.init(false, Option<WorldBinding.PlayerHp>.None, Option<BaseCar.CarInitData>.None);
          var driver = opponent.gameObject.AddComponent<CarAutoPlay>();
          driver.car = opponent;
          driver.go = true;
        });
      }
    }
  }
}
