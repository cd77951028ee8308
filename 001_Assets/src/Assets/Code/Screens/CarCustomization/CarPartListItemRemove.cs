/*
 * A list item for removing a car part. Its RefreshInit forwards clicks on the select button to a
 * supplied action and applies the shared button state behaviour.
 */
using System;
using JetBrains.Annotations;
using Smooth.Dispose;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.CarCustomization {
  public class CarPartListItemRemove : CarPartListItemBase {
    [SerializeField, NotNull] UIClickForwarder _selectButton;

    public class RefreshInit : CarPartListItemBase.RefreshInit {
      public RefreshInit(
        Disposable<CarPartListItemRemove> backingDisp, IRxVal<ButtonStateData> buttonState,
        Action onClick
      ) : base(backingDisp.value) {
        backingDisp.value._selectButton.onClick.subscribe(dt, _ => onClick());

        init(buttonState);
        // The backing disposable is tracked in the same tracker, so disposing this view disposes
        // the backing as well.
        dt.track(backingDisp);
      }
    }
  }
}
