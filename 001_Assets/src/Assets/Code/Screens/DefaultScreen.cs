/*
 * Fixes the generic screen base to the game's ScreensEnum, passing the screen type and optional
 * name suffix straight through.
 */
using Assets.Code.Screens.enums;
using Assets.modules.screen_controller;
using UnityEngine;

namespace Assets.Code.Screens
{
    public abstract class DefaultScreen : DefaultScreen<ScreensEnum>
    {
        protected DefaultScreen(ScreensEnum screenType, string nameSuffix = null)
            : base(screenType, nameSuffix)
        {
        }
    }
}
