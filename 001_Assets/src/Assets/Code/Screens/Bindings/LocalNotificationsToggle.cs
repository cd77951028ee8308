/*
 * Toggle for local notifications. A click flips the stored setting, and the subscription updates
 * the visual from it.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code.Screens.Bindings
{
    class LocalNotificationsToggle : ToggleBinding, IMB_Start
    {
        public void Start()
        {
            uiClick.subscribe(gameObject, _ => Settings.localNotificationsEnabled.value = !Settings.localNotificationsEnabled.value);
            Settings.localNotificationsEnabled.subscribe(gameObject, setEnabled);
        }
    }
}
