/*
 * Joins the usable screen with the typed screen, adding no members.
 */
namespace Assets.modules.screen_controller {
  public interface IUsableScreen<ScreenType> : IUsableScreen, IScreen<ScreenType> { }
}
