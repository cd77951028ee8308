using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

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

            Settings.accelerometerControls.subscribe(gameObject, b => setEnabled(b ^ (!enablesAccelerometer)));
        }
    }
}
