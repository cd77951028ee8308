/*
 * Binds the generic forwarding screen wrapper to ScreensEnum, so it wraps a backing screen of that
 * enum.
 */
using Assets.Code.Screens.enums;
using Assets.modules.screen_controller;

namespace Assets.Code.Screens
{
	public class ForwardedScreen<A> : ForwardedScreen<A, ScreensEnum> where A : IScreen<ScreensEnum>
	{
		public ForwardedScreen(A backing) : base(backing)
		{
		}
	}
}
