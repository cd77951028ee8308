// Replacement of the framework's ControllerIsConnected: whether a gamepad is plugged in. There is no device here:
// the host or a test plugs one in or out with the stand-in's setConnected; after EngineLoop.reset none is.
using com.beltelor.TLPLib.Reactive;
using UnityEngine.StandIn;

namespace com.beltelor.LORVARELGame.Components.Controller {
  public static class ControllerIsConnected {
    static IRxRef<bool> connected = RxRef.a(false);

    static ControllerIsConnected() {
      EngineLoop.onReset += () => connected = RxRef.a(false);
    }

    public static IRxVal<bool> isConnected => connected;

    /// <summary>Stand-in only: a gamepad is plugged in (true) or out (false).</summary>
    public static void setConnected(bool isConnected) => connected.value = isConnected;
  }
}
