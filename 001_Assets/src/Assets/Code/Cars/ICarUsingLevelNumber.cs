using Assets.Code.Models;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code {
  /// <summary>
  /// A car whose set-up depends on the level it is driven in (the dragon's upgrades carried over to the next level,
  /// the train's wagon skin): the play screen starts it with the level's number instead of <see cref="BaseCar.init"/>.
  /// </summary>
  public interface ICarUsingLevelNumber {
    void init(
      bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<BaseCar.CarInitData> carInitData,
      LevelNumber levelNumber
    );
  }
}
