/*
 * A car part list item that follows a reactive button state: when selected it moves to the end of
 * its siblings, it shows or hides the set and background markers, swaps the sorting layers of
 * three canvas groups, and tweens its base rect's scale. The nested RefreshInit holds the logic
 * for one binding to a backing component. Subclasses build it, add their own subscriptions to its
 * tracker, and call init once with the state stream. Dispose resets the scale and drops every
 * tracked subscription. ButtonStateData is the value passed on each state change.
 */
using System;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Components.sorting_layer;
using com.beltelor.TLPLib.Components.ui;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Tween.fun_tween;
using UnityEngine;

namespace Assets.Code.Screens.CarCustomization {
  /// <summary>
  /// The component only holds serialized references; everything that reacts to state lives in the
  /// nested RefreshInit, so one component can be bound to new data many times.
  /// </summary>
  public class CarPartListItemBase : MonoBehaviour {
    [SerializeField, NotNull] protected RectTransform baseRect;
    [SerializeField, NotNull] GameObject setPartGO;
    [SerializeField, NotNull] GameObject coloredBackgroundGO;

    [SerializeField, NotNull] protected SortingLayerReference backgroundLayer;
    [SerializeField, NotNull] protected SortingLayerReference foregroundLayer;

    [SerializeField, NotNull] protected SortingLayerReference selectedBackgroundLayer;
    [SerializeField, NotNull] protected SortingLayerReference selectedForegroundLayer;

    [SerializeField, NotNull] protected SortingLayerReference visualsLayer;
    [SerializeField, NotNull] protected SortingLayerReference selectedVisualsLayer;

    /// <summary>
    /// Each canvas array is paired with one normal/selected layer pair in refreshLayers:
    /// background, visuals and foreground in that order.
    /// </summary>
    [SerializeField] Canvas[] backgroundCanvases;
    [SerializeField] Canvas[] midleLayerCanvases;
    [SerializeField] Canvas[] foregroundCanvases;
    /// <summary>
    /// Scale tweened to while selected; the default is 1.2 on every axis, and deselecting tweens
    /// back to one.
    /// </summary>
    [SerializeField] Vector3 selectedScale = Vector3.one * 1.2f;

    public class RefreshInit : DynamicVerticalLayout.IElementView, IDisposable {
      readonly CarPartListItemBase backing;
      /// <summary>
      /// Owns every subscription made by this binding and its subclasses; disposing it ends them
      /// all at once.
      /// </summary>
      protected readonly DisposableTracker dt = new DisposableTracker();

      protected RefreshInit(
        CarPartListItemBase backing
      ) { this.backing = backing; }

      /// <summary>
      /// Layers are refreshed when there is no previous state (fold's default of true) or when the
      /// selection flag flipped; a change in the set or unlock flags alone only updates the
      /// markers.
      /// </summary>
      protected void init(IRxVal<ButtonStateData> buttonState) {
        buttonState.changesOpt().subscribe(dt, tpl => {
          var (maybePrev, current) = tpl;
          if (maybePrev.fold(true, a => a.isSelected != current.isSelected))
            refreshLayers(current);
          setButtonState(current);
        });
        // Mapping to the selection flag before taking changes means the size tween runs only when
        // selection changes; the second element of the change pair is the new flag.
        buttonState.map(a => a.isSelected).changes().subscribe(dt, tpl => animateButtonSize(tpl._2));
      }

      protected virtual void setButtonState(ButtonStateData bsd) {
        // Moving the selected item to the last child of its parent puts it after its neighbours in
        // sibling order.
        if (bsd.isSelected)
          backing.transform.SetAsLastSibling();

        // The set marker needs both flags, so a part that is set but still locked shows no marker.
        backing.setPartGO.gameObject.SetActive(bsd.isUnlocked && bsd.isSet);
        // The coloured background is hidden only in one case, locked and selected; for example
        // (selected, not set, locked) gives false || false and hides it.
        backing.coloredBackgroundGO.gameObject.SetActive(bsd.isUnlocked || !bsd.isSelected);
      }

      /// <summary>
      /// Each canvas in a group gets the selected or the normal layer of that group, picked from
      /// the same flag.
      /// </summary>
      protected virtual void refreshLayers(ButtonStateData stateData) {
        foreach (var c in backing.backgroundCanvases) {
          var sl = stateData.isSelected ? backing.selectedBackgroundLayer : backing.backgroundLayer;
          sl.applyTo(c);
        }
        foreach (var c in backing.midleLayerCanvases) {
          var sl = stateData.isSelected ? backing.selectedVisualsLayer : backing.visualsLayer;
          sl.applyTo(c);
        }
        foreach (var c in backing.foregroundCanvases) {
          var sl = stateData.isSelected ? backing.selectedForegroundLayer : backing.foregroundLayer;
          sl.applyTo(c);
        }
      }

      void animateButtonSize(bool selected) {
        // A 0.3 second tween that eases with backOut when growing to selectedScale and with
        // quadOut when shrinking back to one.
        var t = backing.baseRect.tweenScaleRelative(
          selected ? backing.selectedScale : Vector3.one,
          selected ? Eases.backOut : Eases.quadOut, 0.3f
        );
        t.managed(TweenTime.zero).play();
      }

      public virtual void Dispose() {
        // The scale is reset before the subscriptions end, so a view that is disposed mid-tween
        // does not keep a partly enlarged size.
        backing.baseRect.localScale = Vector3.one;
        dt.Dispose();
      }

      /// <summary>
      /// Value equality over the three flags, so two states with the same flags count as equal.
      /// </summary>
      public struct ButtonStateData : IEquatable<ButtonStateData>
      {
        public static ButtonStateData a => new ButtonStateData(false, false, false);

        public readonly bool isSelected;
        public readonly bool isSet;
        public readonly bool isUnlocked;

        public ButtonStateData(bool isSelected, bool isSet, bool isUnlocked) {
          this.isSelected = isSelected;
          this.isSet = isSet;
          this.isUnlocked = isUnlocked;
        }

        public override string ToString() => $"ButtonStateData(isSelected: {this.isSelected}, isSet: {this.isSet}, isUnlocked: {this.isUnlocked})";

        public override int GetHashCode()
        {
            var hashCode = 0;

            // Each flag's hash is mixed by multiplying the running value by 397 and xoring it in;
            // the order of the flags changes the result.
            hashCode = (hashCode * 397) ^ this.isSelected.GetHashCode();
            hashCode = (hashCode * 397) ^ this.isSet.GetHashCode();
            hashCode = (hashCode * 397) ^ this.isUnlocked.GetHashCode();

            return hashCode;
        }

        public bool Equals(ButtonStateData other) =>
             this.isSelected.Equals(other.isSelected) &&
             this.isSet.Equals(other.isSet) &&
             this.isUnlocked.Equals(other.isUnlocked);

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;

            // A boxed value of another type, or null, is never equal.
            return obj is ButtonStateData && this.Equals((ButtonStateData)obj);
        }

        public static bool operator ==(ButtonStateData left, ButtonStateData right) => left.Equals(right);

        public static bool operator !=(ButtonStateData left, ButtonStateData right) => !left.Equals(right);
      }

      public RectTransform rectTransform => backing.baseRect;
    }
  }
}
