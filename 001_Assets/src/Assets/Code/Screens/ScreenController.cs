/*
 * Specialises the generic screen controller for game screens, screen events and ScreensEnum,
 * always supplying ModalDialog.handleBack as the back handler; ignoring back presses and the
 * logger are optional and default to null.
 */
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.enums;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code.Screens
{
	public class ScreenController : ScreenController<GameUsableScreen, ScreenEvent, ScreensEnum>
	{
		public ScreenController(LORVARELAnalytics analytics, GameUsableScreen initialScreen, Subject<ScreenEvent> eventStream, IgnoreBackClicks ignoreBackPresses = null, ILog _log = null) : base(analytics, initialScreen, eventStream, ModalDialog.handleBack, ignoreBackPresses, _log)
		{
		}
	}
}
