/*
 * Flips the music setting on every click and mirrors the setting's value on the toggle. Both
 * subscriptions are bound to the game object.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
    public class MusicToggle : ToggleBinding, IMB_Start{
        public void Start() {
            uiClick.subscribe(gameObject, _ => Settings.musicEnabled.value = !Settings.musicEnabled.value);
            Settings.musicEnabled.subscribe(gameObject, setEnabled);
        }
    }
}
