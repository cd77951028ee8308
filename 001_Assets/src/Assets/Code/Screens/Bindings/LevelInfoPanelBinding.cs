/*
 * Fills a level info panel with four achievement rows. Awake sets the fixed labels of the first
 * and last rows, and setLevel fills the level name, the check marks and the icons for a given
 * level.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Functional;
using Assets.Code.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Bindings
{
    public class LevelInfoPanelBinding : MonoBehaviour, IMB_Awake
    {
        public Text levelName;
        public AchievementInfoBinding achievement1, achievement2, achievement3, achievement4;
        public GameObject playButton, closeButton;

        public void setLevel(LevelId levelId, WorldModel world)
        {
            // Level ids start at zero, so the display adds one: a value of 0 is shown as "Level
            // 1".
            levelName.text = "Level " + (levelId.value + 1);

            var achievements = world.binding.getAchievements(levelId);
            var completed = world.getCompletedAchievements(levelId);

            // The rows map one-to-one onto the four completion flags.
            achievement1.checkActive.SetActive(completed._1);
            achievement2.checkActive.SetActive(completed._2);
            achievement3.checkActive.SetActive(completed._3);
            achievement4.checkActive.SetActive(completed._4);

            // The binding's achievement1 and achievement2 fill the second and third rows. The
            // first and fourth rows are the fixed "completed" and "perfect" entries.
            achievement2.text.text = achievements.achievement1.description();
            achievement3.text.text = achievements.achievement2.description();

            achievement1.setIconLevelFinished();
            achievement2.setIconAchievement(achievements.achievement1.type);
            achievement3.setIconAchievement(achievements.achievement2.type);
            achievement4.setIconPerfect();
        }

        public void Awake()
        {
            achievement1.text.text = "Level Completed";
            achievement4.text.text = "Perfect Run";
        }
    }
}
