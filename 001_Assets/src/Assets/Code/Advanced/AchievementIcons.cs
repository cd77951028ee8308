/*
 * Hands out the achievement icon sprites set in this asset, one per achievement type, plus the
 * level-finished and perfect-run sprites.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Advanced {
  /// <summary>The icons of the advanced levels' achievements, and of finishing a level and of a perfect run.</summary>
  [CreateAssetMenu(menuName = "Game/Achievement Icons")]
  public class AchievementIcons : ScriptableObject {
    [SerializeField, NotNull] Sprite _time, _star, _backflips, _frontflips, _levelFinished, _perfect;

    public Sprite levelFinished => _levelFinished;
    public Sprite perfect => _perfect;

    /// <summary>
    /// Covers TIME, STAR, BACKFLIPS and FRONTFLIPS only. Any other value throws
    /// ArgumentOutOfRangeException, so a new achievement type needs its own case here.
    /// </summary>
    public Sprite iconByType(WorldBinding.AchievementType type) {
      switch (type) {
        case WorldBinding.AchievementType.TIME: return _time;
        case WorldBinding.AchievementType.STAR: return _star;
        case WorldBinding.AchievementType.BACKFLIPS: return _backflips;
        case WorldBinding.AchievementType.FRONTFLIPS: return _frontflips;
        default: throw new ArgumentOutOfRangeException(nameof(type), type, null);
      }
    }
  }
}
