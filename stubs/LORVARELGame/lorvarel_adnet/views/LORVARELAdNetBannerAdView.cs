// Replacement of the framework's LORVARELAdNetBannerAdView: the view (a prefab the game gives) the framework's own ad
// network shows its banners in. Nothing is drawn here.
using UnityEngine;

namespace com.beltelor.LORVARELGame.lorvarel_adnet.views {
  public class LORVARELAdNetBannerAdView : MonoBehaviour { }
}
