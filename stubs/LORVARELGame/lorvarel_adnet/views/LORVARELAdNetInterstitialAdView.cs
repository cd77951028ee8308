// Replacement of the framework's LORVARELAdNetInterstitialAdView: the view (a prefab the game gives) the framework's
// own ad network shows its interstitials in. Nothing is drawn here.
using UnityEngine;

namespace com.beltelor.LORVARELGame.lorvarel_adnet.views {
  public class LORVARELAdNetInterstitialAdView : MonoBehaviour { }
}
