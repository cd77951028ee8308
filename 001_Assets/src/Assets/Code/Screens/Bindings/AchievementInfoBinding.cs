/*
 * Holds one achievement row's label, check mark and icon, and picks the icon sprite from an icon
 * pack by achievement type or by the fixed finished or perfect cases.
 */
using Assets.Code.Advanced;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace Assets.Code.Screens.Bindings
{
    public class AchievementInfoBinding : MonoBehaviour
    {
        public Text text;

        /// <summary>
        /// The attribute lets Unity load values saved under the field name "star" into this field.
        /// </summary>
        [FormerlySerializedAs("star")]
        public GameObject checkActive;

        public Image icon;

        public AchievementIcons iconPack;

        public void setIconAchievement(WorldBinding.AchievementType type)
        {
            icon.sprite = iconPack.iconByType(type);
        }

        public void setIconLevelFinished()
        {
            icon.sprite = iconPack.levelFinished;
        }

        public void setIconPerfect()
        {

            icon.sprite = iconPack.perfect;
        }
    
    }
}
