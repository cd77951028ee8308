/*
 * Minimal first screen, typed as Loading, that creates an empty GameObject when constructed and
 * destroys it when the screen is left; it disables the back button and offers no coins view.
 */
using Assets.Code.Screens.enums;
using Assets.modules.screen_controller;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code.Screens
{
    internal class InitialScreen : DefaultScreen, GameUsableScreen
    {
        public override GameObject gameObject { get; }

        public InitialScreen() : base(ScreensEnum.Loading)
        {
            gameObject = new GameObject("InitialScreen");
        }

        public override bool backButtonEnabled => false;

        /// <summary>
        /// Returning false keeps this screen out of the navigation history, whatever screen follows
        /// it.
        /// </summary>
        public override bool recordInHistory(IScreen<ScreensEnum> newScreen) => false;

        public override void onLeave() => Object.Destroy(gameObject);

        public void Dispose()
        {
        }

        public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;
    }
}
