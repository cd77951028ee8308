/*
 * Builds one world's car select screen from this prefab: a button for each playable car goes into
 * the base screen's carousel, and a click on a button pushes that car into the base's car click
 * stream. The page count is read from the carousel only after all buttons are added.
 */
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
  /// <summary>The advanced flavour's car select: the world's playable cars in the carousel, a button each; a click on
  /// one picks it. No coins here (the advanced flavour counts fuel), no car unlock slot.</summary>
  public class CarSelectScreenAdvanced : CarSelectScreenNormal {
    [SerializeField, NotNull] CarButton buttonPrefab;

    /// <summary>
    /// Builds the screen from this prefab, the world, the canvas camera, the mouse position and the
    /// material factory.
    /// </summary>
    public override CarSelectScreenBase.Init createScreen(
      WorldModel world, IGameSpecificConfig config, RewardedAds ads, LORVARELAnalytics analytics,
      Option<global::Code.Screens.Forwarded.CarUnlocksController> carUnlocksControllerOpt, Camera canvasCamera,
      IRxVal<ScreenPosition> mouse, Option<GreedyGamePromotion.Init> ggPromotion,
      IRxVal<bool> inAppPurchasesEnabled, CarMaterialFactory carMaterialFactory
    ) => new Init(this, world, canvasCamera, mouse, carMaterialFactory);

    public new class Init : CarSelectScreenBase.Init {
      readonly CarSelectScreenAdvanced backing;

      public Init(
        CarSelectScreenAdvanced backing, WorldModel world, Camera canvasCamera, IRxVal<ScreenPosition> mouse,
        CarMaterialFactory carMaterialFactory
      ) : base(backing, canvasCamera, mouse) {
        this.backing = backing;
        // Keeps a car if it is unlocked or its index is below the world's unlocked car count. With
        // a count of 3, the first three cars always show and later ones only once unlocked. The
        // query is lazy, so unlock state is read when the loop below runs.
        var cars = world.carsSkinModels.a.Where((car, idx) => car.isUnlocked.value || idx < world.binding.unlockedCarCount);
        carousel.editElements(pages => {
          foreach (var car in cars) {
            // Passing false keeps the prefab's local layout under the carousel rather than its
            // world position.
            var button = Instantiate(backing.buttonPrefab, carousel.transform, false);
            button.setCarWithCurrentParts(car, carMaterialFactory);
            // The subscription lives in the base tracker, so it ends when the tracker is disposed.
            button.gameObject.uiClick().subscribe(tracker, _ => _carClick.push(car));
            pages.Add(button.gameObject);
          }
        });
        // Set after editElements so it counts the buttons just added.
        pageCount.value = carousel.elementsCount;
      }

      public override Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;
      public override GameObject gameObject => backing.gameObject;
    }
  }
}
