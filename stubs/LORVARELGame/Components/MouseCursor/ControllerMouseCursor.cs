// Replacement of the framework's ControllerMouseCursor: the cursor a gamepad moves over the menus. Its Init gives
// where the cursor is on the screen; with no gamepad cursor drawn here, that is where the pointer is, read from the
// engine's input each frame.
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Components.MouseCursor {
  public static class ControllerMouseCursor {
    public class Init {
      readonly IRxRef<ScreenPosition> _cursorPosition = RxRef.a(new ScreenPosition(Input.mousePosition));
      public IRxVal<ScreenPosition> cursorPosition => _cursorPosition;

      public Init() {
        ASync.EveryFrame(() => {
          _cursorPosition.value = new ScreenPosition(Input.mousePosition);
          return true;
        });
      }
    }
  }
}
