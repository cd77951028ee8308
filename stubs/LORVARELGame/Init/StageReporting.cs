// Replacement of the framework's StageReporting: the stages of a start, each reported when it starts and finishes
// (logged, with how long it took) and kept in the order they finished.
using System.Collections.Generic;
using System.Diagnostics;
using com.beltelor.TLPLib.Logger;

namespace com.beltelor.LORVARELGame.Init {
  public class StageReporting<Stage> {
    readonly Dictionary<Stage, Stopwatch> running = new Dictionary<Stage, Stopwatch>();
    readonly List<Stage> _finished = new List<Stage>();
    public IReadOnlyList<Stage> finished => _finished;

    public void start(Stage stage) {
      running[stage] = Stopwatch.StartNew();
      Log.d.info($"Stage {stage} started");
    }

    public void finish(Stage stage) {
      var took = running.TryGetValue(stage, out var sw) ? $" in {sw.ElapsedMilliseconds} ms" : "";
      running.Remove(stage);
      _finished.Add(stage);
      Log.d.info($"Stage {stage} finished{took}");
    }
  }
}
