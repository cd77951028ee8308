using com.beltelor.TLPLib.Components;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.LevelFinish {
  /// <summary>The offer after winning coins: watch a video to double them, or close it.</summary>
  public class FreeCoinsPopup : MonoBehaviour {
    [NotNull] public UIClickForwarder watchAd;
    [NotNull] public UIClickForwarder closeButton;
  }
}
