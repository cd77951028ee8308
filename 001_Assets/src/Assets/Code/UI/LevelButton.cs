/*
 * Styles a level-select button for a world: background and lock sprites, plus whether the label,
 * press effect and pulsing animation are active, all decided by whether the level can be played.
 */
using Assets.Code.Models;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Components.animations;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI {
  public class LevelButton : LevelButtonBase, IMB_Awake {
    [SerializeField, UsedImplicitly] protected Image lockImage;
    [SerializeField, UsedImplicitly] protected Image background;

    public override void setWorld(WorldModel world, LevelId levelId) {
      base.setWorld(world, levelId);
      
      background.sprite = world.binding.levelButtonImage;
      // The world's level-select lock icon is used when set, otherwise its general lock icon.
      lockImage.sprite = world.binding.optionalLockIconLevelSelect.getOrElse(world.binding.lockIcon);
      var playable = world.canPlayLevel(levelId);
      label.gameObject.SetActive(playable);
      lockImage.gameObject.SetActive(!playable);

      foreach (var upDown in gameObject.GetComponentSafe<UIDownScaleWithSound>()) {
        upDown.enabled = playable;
      }

      foreach (var sinusoid in gameObject.GetComponentSafe<SinusoidScale>()) {
        sinusoid.enabled = playable;
        // Level 5 gives 5 % 4 / 4 = 0.25 plus 5 / 4 / 6 = 1/6, so (0.25 + 0.1667) * -0.3 ≈ -0.125;
        // buttons are staggered by value mod 4 and by groups of four.
        sinusoid.setTimeShift((levelId.value % 4 / 4f + levelId.value / 4 / 6f) * -0.3f);
      }
      
      // Locked buttons are drawn at alpha 150/256, about 0.59.
      background.color = playable ? Color.white : Color.white.withAlpha(150/256f);
      
    }
  }
}
