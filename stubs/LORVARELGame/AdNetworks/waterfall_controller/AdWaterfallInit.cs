// Replacement of the framework's AdWaterfallInit: one network's step in the waterfall: how to load its ad and the
// answers to its loads.
using System;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks.waterfall_controller {
  public class AdWaterfallInit<A> {
    public readonly AdNetwork network;
    public readonly Action load;
    public readonly com.beltelor.TLPLib.Reactive.IObservable<IAdStatus<A>> statuses;

    public AdWaterfallInit(AdNetwork network, Action load, com.beltelor.TLPLib.Reactive.IObservable<IAdStatus<A>> statuses) {
      this.network = network;
      this.load = load;
      this.statuses = statuses;
    }
  }

  public static class AdWaterfallInit {
    public static AdWaterfallInit<A> a<A>(AdNetwork network, Action load, com.beltelor.TLPLib.Reactive.IObservable<IAdStatus<A>> statuses) =>
      new AdWaterfallInit<A>(network, load, statuses);
  }
}
