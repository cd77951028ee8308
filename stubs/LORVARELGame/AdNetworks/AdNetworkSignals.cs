// Replacement of the framework's AdNetworkSignals: what a network tells the game while it shows an ad: whether the
// game's sounds must be off and its timers paused, whether the game's UI must ignore input, and whether the ad is
// drawn by the engine (in the game's own scene).
using System.Collections.Generic;
using System.Linq;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class AdNetworkSignals {
    public enum DisableUIInput { OFF, ON }

    public static readonly AdNetworkSignals empty = new AdNetworkSignals(RxVal.cached(false));

    public static AdNetworkSignals disableSoundsAndPauseTimer(IRxVal<bool> disable) => new AdNetworkSignals(disable);

    /// <summary>Each signal holds while one of the given ones does.</summary>
    public static AdNetworkSignals all(IEnumerable<AdNetworkSignals> signals) {
      var list = signals.ToList();
      return new AdNetworkSignals(
        RxValOps.anyOf(list.Select(s => s.soundsOffAndTimerPaused)),
        RxValOps.anyOf(list.Select(s => s.disableUiInput.map(d => d == DisableUIInput.ON)))
          .map(on => on ? DisableUIInput.ON : DisableUIInput.OFF),
        RxValOps.anyOf(list.Select(s => s.adRenderedByUnity))
      );
    }

    public readonly IRxVal<bool> soundsOffAndTimerPaused;
    public readonly IRxVal<DisableUIInput> disableUiInput;
    public readonly IRxVal<bool> adRenderedByUnity;

    AdNetworkSignals(IRxVal<bool> soundsOffAndTimerPaused) : this(
      soundsOffAndTimerPaused, RxVal.cached(DisableUIInput.OFF), RxVal.cached(false)
    ) { }

    AdNetworkSignals(
      IRxVal<bool> soundsOffAndTimerPaused, IRxVal<DisableUIInput> disableUiInput, IRxVal<bool> adRenderedByUnity
    ) {
      this.soundsOffAndTimerPaused = soundsOffAndTimerPaused;
      this.disableUiInput = disableUiInput;
      this.adRenderedByUnity = adRenderedByUnity;
    }
  }
}
