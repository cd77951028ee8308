using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// A factor on the game's time scale (0 stops time), in force while active: the time scale is the product of
  /// the active multipliers.
  /// </summary>
  public class TimeScaleMultiplier {
    static readonly List<TimeScaleMultiplier> activeMultipliers = new List<TimeScaleMultiplier>();

    public readonly float multiplier;
    bool _active;

    TimeScaleMultiplier(float multiplier) { this.multiplier = multiplier; }

    public static TimeScaleMultiplier a(float multiplier, bool active) =>
      new TimeScaleMultiplier(multiplier) { active = active };

    public bool active {
      get => _active;
      set {
        if (_active == value) return;
        _active = value;
        if (value) activeMultipliers.Add(this);
        else activeMultipliers.Remove(this);
        var timeScale = 1f;
        foreach (var m in activeMultipliers) timeScale *= m.multiplier;
        Time.timeScale = timeScale;
      }
    }
  }
}
