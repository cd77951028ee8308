/*
 * Drives a toggle that selects one accelerometer setting. A click writes this toggle's value into
 * the shared setting, and the visual state follows every change to that setting.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code.Screens.Bindings
{
    public class AccelerometerToggle : ToggleBinding, IMB_Start
    {
        public bool enablesAccelerometer;

        public void Start()
        {
            uiClick.subscribe(gameObject, _ =>
                Settings.accelerometerControls.value = enablesAccelerometer
            );

            // The XOR inverts the shown state when the toggle stands for "off": with
            // enablesAccelerometer false and the setting false, false ^ true = true, so this
            // toggle lights up.
            Settings.accelerometerControls.subscribe(gameObject, b => setEnabled(b ^ (!enablesAccelerometer)));
        }
    }
}
