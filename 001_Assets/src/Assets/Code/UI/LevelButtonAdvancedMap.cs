/*
 * Level button that replaces the base styling: it sets the level id, shows three stars and a
 * special star from the completed achievements, and picks a per-world background from backgrounds
 * by level index.
 */
using Assets.Code.Models;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Components.animations;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Extensions.unity_extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI {
  class LevelButtonAdvancedMap : LevelButton {
    public Image star1, star2, star3, specialStar;
    public Sprite activeNormal, inactive, activeSpecial, inactiveBack;

    public Sprite[] backgrounds;

    public int levelsPerWorld;

    public override void setWorld(WorldModel world, LevelId levelId) {
      // setLevelId is called instead of base.setWorld, so the world's label style and the parent
      // class's lock and animation handling are not applied.
      setLevelId(levelId);

      var achievementsCompleted = world.getCompletedAchievements(levelId);
      var canPlay = world.canPlayLevel(levelId);

      // Stars are hidden on locked levels; shown stars use the active sprite when earned and
      // inactive otherwise.
      setStar(star1, activeNormal, achievementsCompleted._1, canPlay);
      setStar(star2, activeNormal, achievementsCompleted._2, canPlay);
      setStar(star3, activeNormal, achievementsCompleted._3, canPlay);
      setStar(specialStar, activeSpecial, achievementsCompleted._4, canPlay);
      
      var playable = world.canPlayLevel(levelId);
      label.gameObject.SetActive(playable);
      if (lockImage) lockImage.gameObject.SetActive(!playable);

      // With levelsPerWorld 20, level 45 gives index 2; indices past the array end clamp to its
      // last background.
      var worldIndex = Mathf.Clamp(levelId.value / levelsPerWorld, 0, backgrounds.Length - 1);
      var worldBackgroundSprite = backgrounds[worldIndex];

      background.sprite = playable ? worldBackgroundSprite : inactiveBack;
    }

    private void setStar(Image image, Sprite active, bool got, bool levelUnlocked) {
      image.gameObject.SetActive(levelUnlocked);
      image.sprite = got ? active : inactive;
    }
  }
}
