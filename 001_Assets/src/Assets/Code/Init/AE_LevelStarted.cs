/*
 * Marks the start of a level: Firebase and Flurry get only the base "level" parameter, and Google
 * Analytics gets a single "Started" event.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Init {
  public class AE_LevelStarted : AE_LevelEvent, IConvertableToGAEvent {
    public AE_LevelStarted(string levelLabel) : base(levelLabel) {}

    public GAEvent toGA() {
      return new GAEvent(eventName, "Started", levelLabel);
    }

    public override string eventName => "level_started";
  }
}
