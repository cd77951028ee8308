/*
 * Level button that applies the base label setup, gives playable buttons a material marking the
 * current or an unlocked level, and turns off the press effect on locked ones.
 */
using Assets.Code.Models;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI {
  public class LevelButtonMinecraft : LevelButtonBase {
    [SerializeField, NotNull]
    Image buttonImage;

    [SerializeField, NotNull]
    Material unlocked, current;

    [SerializeField, NotNull]
    UIDownScaleWithSound downScaleWithSound;
    
    public override void setWorld(WorldModel world, LevelId levelId) {
      base.setWorld(world, levelId);
      var playable = world.canPlayLevel(levelId);
      var lastLevelCompleted = world.levelsCompleted.value;
      // The level whose index equals levelsCompleted counts as current, e.g. 3 completed
      // highlights level 3; locked buttons keep their existing material.
      if (playable) buttonImage.material = levelId.value == lastLevelCompleted ? current : unlocked;
      downScaleWithSound.enabled = playable;
    }
  }
}
