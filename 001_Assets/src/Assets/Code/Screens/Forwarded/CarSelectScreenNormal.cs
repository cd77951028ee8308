/*
 * Adds a factory contract to the car selection screen, so a concrete subclass builds its Init from
 * the world, config, ads, analytics, optional unlocks and promotion, the canvas camera, the mouse
 * position, the purchase toggle and the material factory.
 */
using com.beltelor.TLPLib.Functional;
using Assets.Code.Screens.Events;
using Assets.Code.Models;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Components;
using Assets.modules.module_sounds;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Android;
using com.beltelor.TLPLib.Data;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using Assets.Code.Cars.Customizable;
using UnityEngine;
using Code.Screens.Forwarded;
using Assets.Code.Configuration;

namespace Assets.Code.Screens.Forwarded
{
  public abstract class CarSelectScreenNormal : CarSelectScreenBase
  { 
    /// <summary>
    /// Each subclass decides which of these dependencies its Init actually uses.
    /// </summary>
    public abstract Init createScreen(
      WorldModel world, IGameSpecificConfig config, RewardedAds ads, LORVARELAnalytics analytics,
      Option<CarUnlocksController> carUnlocksControllerOpt, Camera canvasCamera,
      IRxVal<ScreenPosition> mouse, Option<Ads.GreedyGame.GreedyGamePromotion.Init> ggPromotion,
      IRxVal<bool> inAppPurchasesEnabled, CarMaterialFactory carMaterialFactory
    );
  }
}
