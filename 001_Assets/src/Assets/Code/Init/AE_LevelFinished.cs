/*
 * Reports the end of a level with its outcome, its average frame rate and, when known, how many
 * tries the first completion took. Google Analytics gets this as a list of separate events.
 * Firebase and Flurry each get one parameter map that extends the base level parameters.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Init {
  public class AE_LevelFinished : AE_LevelEvent, IConvertableToGAEvents {
    public readonly bool won;
    public readonly float averageFPS;
    public readonly Option<uint> triesUntilFirstCompletion;

    public AE_LevelFinished(string levelLabel, bool won, float averageFps, Option<uint> triesUntilFirstCompletion) : 
      base(levelLabel) {
      this.won = won;
      averageFPS = averageFps;
      this.triesUntilFirstCompletion = triesUntilFirstCompletion;
    }

    public IEnumerable<GAEvent> toGA() {
      var arr = ImmutableList.Create(new GAEvent(eventName, won ? "Won" : "Lost", levelLabel));
      // The tries event and the FPS event are added only when the Option holds a value; otherwise
      // the list has just the won/lost event.
      foreach (var tries in triesUntilFirstCompletion) {
        arr = arr.Add(new GAEvent(eventName, $"tries_till_first_completion {levelLabel}", tries.ToString()));
        // Truncates the average and floors it to a multiple of 5 to make a bucket label: an
        // average of 47.8 becomes 47, then 45, giving "45-50".
        var roundedAvgFps = (int) averageFPS;
        roundedAvgFps /= 5;
        roundedAvgFps *= 5;
        arr = arr.Add(new GAEvent(eventName, $"avg_fps {levelLabel}", $"{roundedAvgFps}-{roundedAvgFps + 5}"));
      }
      return arr;
    }

    /// <summary>
    /// The tries entry is added only when the Option holds a value, so the map may lack
    /// "tries_for_1st_completion".
    /// </summary>
    public override IDictionary<string, OneOf<string, long, double>> firebaseParams() {
      return
        base.firebaseParams()
        .addAnd("won", won.ToString().firebaseParam())
        .addAnd("average_fps", FirebaseEvent.param(averageFPS))
        .addOptAnd("tries_for_1st_completion", triesUntilFirstCompletion.map(a => FirebaseEvent.param(a)));
    }

    public override IDictionary<string, string> flurryParams() {
      return
        base.flurryParams()
        .addAnd("won", won.ToString())
        .addAnd("average_fps", averageFPS.ToString())
        .addOptAnd("tries_until_first_completion", triesUntilFirstCompletion.map(a => a.ToString()));
    }

    public override string eventName => "level_finished";
  }
}
