/*
 * A carousel slot that shows a block's sprite and count and reports clicks as the slot's current
 * block type. setBlockType fills the slot, and until it is called clicks emit None.
 */
using System;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.ui;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.Screens.Bindings;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace Code.Blocks {
    public class BlockInventorySlot : MonoBehaviour, ICarouselItem {
        [SerializeField, NotNull] Image blockRepresentation;
        [SerializeField, NotNull] Text blockCountText;
        [SerializeField, NotNull] UIClickForwarder clickForwarder;

        com.beltelor.TLPLib.Reactive.IObservable<Option<BlockType>> __clickedOn;

        /// <summary>
        /// Built on first read and cached in __clickedOn; the map reads type at click time, so
        /// later setBlockType calls change what is emitted.
        /// </summary>
        public com.beltelor.TLPLib.Reactive.IObservable<Option<BlockType>> clickedOn =>
            __clickedOn ?? (__clickedOn = clickForwarder.onClick.map(_ => type));

        [SerializeField, NotNull] ToggleBinding _border;
        [SerializeField, NotNull] Canvas _canvas;
        public ToggleBinding border => _border;

        public void setBlockAmount(uint blockAmount) => blockCountText.text = blockAmount.ToString();
        public void setFullInventoryText() => blockCountText.text = "max";

        public void setBlockType(BlockType type) {
            this.type = type.some();
            // The body runs once per element of mineable.value, so an empty value leaves the count
            // text's color unchanged.
            foreach (var mineable in type.mineable.value) blockCountText.color = mineable.color;
            blockRepresentation.sprite = type.UIRepresentation;
            blockRepresentation.preserveAspect = true;
        }

        public Option<BlockType> type { get; private set; } = Option<BlockType>.None;

        public Canvas canvas => _canvas;
        GameObject ICarouselItem.gameObject => gameObject;
    }
}
