// Replacement of the framework's GameHandledOfferwallFns: an offerwall that the game shows from its own button.
using System;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class GameHandledOfferwallFns {
    public readonly AdNetwork network;
    public readonly IRxVal<bool> isReady;
    readonly Action _show;

    public GameHandledOfferwallFns(AdNetwork network, IRxVal<bool> isReady, Action show) {
      this.network = network;
      this.isReady = isReady;
      _show = show;
    }

    public void show() => _show();
  }
}
