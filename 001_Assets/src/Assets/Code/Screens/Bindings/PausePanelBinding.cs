/*
 * Holds the serialized references for the pause panel: its buttons, tint image, tint click
 * forwarder and panel transform. Each one is exposed through a read-only property for binding code
 * such as MinecraftPausePanelBinding.Init.
 */
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using JetBrains.Annotations;
using UnityEngine.UI;
using unity_serialization = com.beltelor.TLPLib.unity_serialization;
using UnityEngine.Serialization;

namespace Assets.Code.Screens.Bindings
{
    public class PausePanelBinding : MonoBehaviour {
        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under the old unprefixed field names
        /// when scenes or prefabs load.
        /// </summary>
        [SerializeField, NotNull, FormerlySerializedAs("home")]
        private UIClickForwarder _home;
        [SerializeField, NotNull, FormerlySerializedAs("restart")]
        private UIClickForwarder _restart;
        [SerializeField, NotNull, FormerlySerializedAs("resume")]
        private UIClickForwarder _resume;
        /// <summary>
        /// Close is serialized as a Unity option wrapper rather than a plain forwarder, so a panel
        /// can be set up without a close button.
        /// </summary>
        [SerializeField, NotNull, FormerlySerializedAs("close")] private unity_serialization.UnityOptionUIClickForwarder _close;
        [SerializeField, NotNull, FormerlySerializedAs("tint")] Image _tint;
        [SerializeField, NotNull] UIClickForwarder _tintClickForwarder;
        [SerializeField, NotNull, FormerlySerializedAs("panel")] Transform _panel;

        public UIClickForwarder home => _home;
        public UIClickForwarder restart => _restart;
        public UIClickForwarder resume => _resume;
        public unity_serialization.UnityOptionUIClickForwarder close => _close;
        public Image tint => _tint;
        public UIClickForwarder tintClickForwarder => _tintClickForwarder;
        public Transform panel => _panel;
    }
}
