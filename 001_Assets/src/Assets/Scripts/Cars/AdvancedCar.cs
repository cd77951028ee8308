using Assets.Code.Screens;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code {
  /// <summary>
  /// The motorbike of the advanced (trials) mode: a car whose stunts count for the level's achievements, and whose
  /// run is perfect until the rider's head hits something while playing.
  /// </summary>
  public class AdvancedCar : Car {
    readonly IRxRef<bool> _perfectRun = RxRef.a(true);
    public IRxVal<bool> perfectRun => _perfectRun;

    public void initAdvanced(
      bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<CarInitData> carInitData,
      IRxVal<PlayScreen.PlayState> playState
    ) {
      init(realPlayer, startingHealth, carInitData);
      _perfectRun.value = true;
      headHit.subscribe(gameObject, _ => {
        if (playState.value == PlayScreen.PlayState.PLAYING) _perfectRun.value = false;
      });
    }
  }
}
