/*
 * Runs the GDPR gate on a binding with accept and decline buttons and checks that the first answer
 * clicked settles the returned future, is written to the global data-collection consent, and is
 * reported to analytics as a single button-click event.
 */
using System.Linq;
using Assets.Code.Init;
using Assets.modules.legal_gates;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.user_consent;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.Screens {
  /// <summary>Job 13: the GDPR gate of the about screen keeps the player's answer as their data-collection consent.</summary>
  public class GdprGateTests : EngineTest {
    [Fact]
    public void theFirstAnswerClickedIsKeptAsTheConsentAndReported() {
      // Consent starts allowed, so the decline is seen turning it off.
      GlobalConsent.dataCollectionAllowedGlobal.value = true;
      var go = inactive("gdpr gate");
      UIClickForwarder button(string name) {
        var b = new GameObject(name).AddComponent<UIClickForwarder>();
        b.transform.SetParent(go.transform);
        return b;
      }
      var accept = button("accept");
      var decline = button("decline");
      var binding = add<GDPRConsentBinding>(go, ("_accept", accept), ("_decline", decline));
      go.SetActive(true);
      var analytics = new LORVARELAnalytics();

      var answer = GDPRConsent.startGDPRGate(binding, F.some(analytics));
      Assert.False(answer.isCompleted);
      // Decline is clicked before accept; only the first click counts, and the accept that follows
      // changes nothing.
      decline.OnPointerClick(new PointerEventData());
      accept.OnPointerClick(new PointerEventData());
      Assert.Equal(F.some(false), answer.value);
      Assert.False(GlobalConsent.dataCollectionAllowedGlobal.value);
      // Exactly one event is reported, and it names the decline button.
      Assert.Equal("GDPR decline", ((AE_UIButtonClick) analytics.reported.Single().ev).buttonName);
    }
  }
}
