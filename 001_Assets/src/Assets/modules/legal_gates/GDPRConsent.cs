using Assets.Code.Init;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.user_consent;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace Assets.modules.legal_gates {
  public static class GDPRConsent {
    /// <summary>
    /// Asks for the player's consent in the gate's view: the answer they click is kept as their data-collection
    /// consent, reported if there are analytics, and completes the future (true when they accepted).
    /// </summary>
    public static Future<bool> startGDPRGate(GDPRConsentBinding binding, Option<LORVARELAnalytics> analytics) {
      var answered = binding.accept.onClick.map(_ => true).join(binding.decline.onClick.map(_ => false)).toFuture();
      answered.onComplete(accepted => {
        GlobalConsent.dataCollectionAllowedGlobal.value = accepted;
        foreach (var a in analytics) a.report(new AE_UIButtonClick(accepted ? "GDPR accept" : "GDPR decline"));
      });
      return answered;
    }
  }
}
