/*
 * The button image stays hidden from Awake until the offerwall reports ready. init can swap the
 * sprite texture, and a click while the image is visible reports analytics and shows the
 * offerwall.
 */
using Assets.Code.Init;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  public class OfferwallButton: MonoBehaviour {
    [SerializeField] UIClickForwarder button;
    [SerializeField] Image image;

    void Awake() {
      image.enabled = false;
    }
    public void init(
      GameHandledOfferwallFns gameHandled, Option<Texture2D> replacementTexture,
      LORVARELAnalytics analytics
    ) {
      foreach (var texture in replacementTexture)
        image.replaceSpriteTexture(texture);
      gameHandled.isReady.subscribe(gameObject, ready => image.enabled = ready);
      button.onClick.subscribe(gameObject, _ => {
        // Image visibility serves as the readiness flag, so clicks made before the offerwall is
        // ready are ignored.
        if (!image.enabled) return;
        analytics.report(new AE_UIButtonClick("Offerwall-click-fixed"));
        gameHandled.show();
      });
    }
  }
}
