/*
 * Two checks on a button state: whether it is usable, and whether it looks active.
 */
namespace Assets.Code.Screens.PlayUI
{
    public static class ButtonStateExts
    {
        public static bool isEnabled(this PlayUI.ButtonState state) => state == PlayUI.ButtonState.Enabled;
        /// <summary>
        /// True for any state but Disabled, so it can hold while isEnabled is false.
        /// </summary>
        public static bool visualsEnabled(this PlayUI.ButtonState state) => state != PlayUI.ButtonState.Disabled;
    }
}
