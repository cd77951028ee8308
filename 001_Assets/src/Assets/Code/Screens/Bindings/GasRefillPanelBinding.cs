/*
 * Shows a gas-refill panel with either one free-refill button or buy and video buttons. It hides
 * itself once fuel is full again.
 */
using com.beltelor.TLPLib.Components;
using UnityEngine;
using static com.beltelor.TLPLib.Reactive.ObservableOps;

namespace Assets.Code.Screens.Bindings
{
    public class GasRefillPanelBinding : MonoBehaviour, IAdvancedScreenElement
    {
        public UIClickForwarder freeRefill, buyRefill, watchVideo;
        public GameObject closeButton;

        void freeRefillEnabled(bool enabled)
        {
            freeRefill.gameObject.SetActive(enabled);
            buyRefill.gameObject.SetActive(!enabled);
            watchVideo.gameObject.SetActive(!enabled);
        }

        public void initAdvanced(Models.AdvancedGameModel model)
        {
            // The free-refill choice is read once at init and isn't updated afterwards.
            freeRefillEnabled(model.freeRefills);

            model.currentFuel.subscribe(gameObject, fuel => {
                // The negated less-than hides the panel once fuel reaches or exceeds the maximum.
                if (!(fuel < model.maxFuel)) hide();
            });
        }

        public void show() => gameObject.SetActive(true);

        public void hide() => gameObject.SetActive(false);

    }
}
