using com.beltelor.LORVARELLib.Functional;
using Assets.Code.Screens.Events;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Components;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Data;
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
    public abstract Init createScreen(
      WorldModel world, IGameSpecificConfig config, RewardedAds ads, LORVARELAnalytics analytics,
      Option<CarUnlocksController> carUnlocksControllerOpt, Camera canvasCamera,
      IRxVal<ScreenPosition> mouse, Option<Ads.GreedyGame.GreedyGamePromotion.Init> ggPromotion,
      IRxVal<bool> inAppPurchasesEnabled, CarMaterialFactory carMaterialFactory
    );
  }
}
