// Replacement of the framework's AdNetworkSignals: what a network tells the game while it shows an ad: whether the
// game's sounds must be off and its timers paused.
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class AdNetworkSignals {
    public static readonly AdNetworkSignals empty = new AdNetworkSignals(RxVal.cached(false));

    public static AdNetworkSignals disableSoundsAndPauseTimer(IRxVal<bool> disable) => new AdNetworkSignals(disable);

    public readonly IRxVal<bool> soundsOffAndTimerPaused;
    AdNetworkSignals(IRxVal<bool> soundsOffAndTimerPaused) { this.soundsOffAndTimerPaused = soundsOffAndTimerPaused; }
  }
}
