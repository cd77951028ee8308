using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.dispose;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// @formatter:off
namespace Assets.Code.Screens.PlayUI {
  public static class ControllerUIHelpers {
    /// <summary>
    /// Turns the images on only while the button state's visuals are enabled and a controller is
    /// connected. Either change re-evaluates this. The subscription is tied to the tracker
    /// GameObject, and it is also returned.
    /// </summary>
    public static ISubscription enableImages(
      GameObject tracker, IRxVal<PlayUI.ButtonState> buttonState, IEnumerable<Image> images
    ) => buttonState.map(s => s.visualsEnabled()).zip(ControllerIsConnected.isConnected, F.and2)
      .subscribe(tracker, enabled => {
        foreach (var image in images) {
          image.enabled = enabled;
        }
      });
  }
}
