/*
 * Binds a toggle to the global data-collection consent. Init reads the saved consent into the
 * toggle's visual state and handles clicks. Turning consent on happens at once. Turning it off
 * needs a confirmation dialog, and a successful opt-out ends with a restart notice.
 */
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELGame.user_consent;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Extensions;

namespace Assets.Code.Screens.Bindings
{
    public class DataCollectionToggle : ToggleBinding
    {
        /// <summary>
        /// With the constructor private, the component can't be made with new, and Init does the
        /// wiring.
        /// </summary>
        private DataCollectionToggle() { }

        public class Init
        {
            public Init(DataCollectionToggle backing, LazyVal<DialogFactory> dialogFactory)
            {
                var setting = GlobalConsent.dataCollectionAllowedGlobal;
                backing.setEnabled(setting.value);

                // Clicks are tied to the toggle's game object.
                backing.uiClick.subscribe(backing.gameObject, _ => {
                    if (setting.value) {
                        // A "No" answer leaves the setting and the visual as they were.
                        dialogFactory.strict.createQuestion(
                            "Are you sure you want to opt-out of data collection?\n\n" +
                            "You will get less relevant advertisments which may affect your experience.",
                            "Yes", "No", null, false, new Vector2(950, 300)
                        ).onComplete(yes => {
                            if (yes) {
                                // This call goes to the local function below, not to
                                // backing.setEnabled, so the setting is also saved.
                                setEnabled(false);
                                dialogFactory.strict.createShortInfo(
                                    "Opt-out successful.\n\nPlease restart the game for it to fully take effect.",
                                    "Close", ModalDialog.ButtonType.NEGATIVE,
                                    FloatingWindow.DEFAULT_SIZE.withY(400), null, false
                                );
                            }
                        });
                    } else setEnabled(true);
                });

                // The setting is written and saved before the visual is updated. Nothing
                // subscribes to the setting here, so this call is the only thing that keeps the
                // toggle in sync after a click.
                void setEnabled(bool enabled) {
                    setting.value = enabled;
                    setting.save();
                    if (Log.d.isDebug()) Log.d.debug($"{nameof(DataCollectionToggle)} clicked, enabled = {enabled}", backing);
                    backing.setEnabled(enabled);
                }
            }
        }
    }
}
