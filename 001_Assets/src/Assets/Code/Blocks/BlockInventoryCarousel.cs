/*
 * Carousel of block inventory slots that also exposes a serialized click forwarder for the main
 * item.
 */
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.ui;
using com.beltelor.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Blocks {
    public class BlockInventoryCarousel : Carousel<BlockInventorySlot> {
        [SerializeField] UIClickForwarder _mainItem;
        public UIClickForwarder mainItem => _mainItem;
    }
}
