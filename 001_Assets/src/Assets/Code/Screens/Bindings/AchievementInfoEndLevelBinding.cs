/*
 * Adds a second marker object to the end-of-level achievement row.
 */
using UnityEngine;

namespace Assets.Code.Screens.Bindings
{
    public class AchievementInfoEndLevelBinding : AchievementInfoBinding
    {
        public GameObject checkGotPreviously;
    }
}
