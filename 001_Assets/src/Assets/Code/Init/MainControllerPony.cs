/*
 * Wires up startup for the pony game mode by passing three factories to the shared generic init.
 * The ads part has no promotion and no extra banner screens. The screens part gets no
 * game-specific config, no car unlocks controller and the parental gate enabled, plus the pony
 * customize screen. The purchases part is built from the finished screens part.
 */
using System.Collections;
using System.Collections.Immutable;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Code.Screens.Forwarded;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Extensions;

namespace Assets.Code.Init {
  public class MainControllerPony : MainController<AdsInitPart, ScreensInitPartPony, PurchasesInitPartPony> {
    public static IEnumerator init(MainControllerInitArgs args, DataForGameTypePony gameData) {
      return init(args.commonArgs,
        createAdsPart:() =>
          new AdsInitPart(
            new AdsInitPartArgs(offerwall: args.offerwall, subsystem: args.ads, analytics: args.analytics,
              gameConfig: args.gameConfigCommon, adsDisabled: args.adsDisabled,
              ggPromotion: F.none_
            ), additionalShowBannerScreens: ImmutableHashSet<ScreensEnum>.Empty),
        createScreensPart: (selectedWorld, adsPart) => {
          // The None car unlocks controller and NoGameSpecificConfig mark this mode as having
          // neither car unlocking nor game-specific settings.
          var screensArgs = new ScreensInitPartArgs(
            args: args,
            gameData: gameData,
            selectedWorld: selectedWorld,
            adsPart: adsPart,
            gameConfig: NoGameSpecificConfig.instance,
            carUnlocksControllerOpt: Option<CarUnlocksController>.None,
            useParentalGate: true,
            allCars: args.commonArgs.modelsInitPart.allCars
          );
          // The pony screen prefab is cloned with no parent. It shares the rewarded ads of the ads
          // part passed in and the optional IAB.
          var ponyScreenArgs = new PonyCustomizeScreen.Init(backing: gameData.ponyScreenPrefab.clone(),
            unlockedAll: args.unlockedFeatures.unlockedAllWorlds,
            ads: adsPart.rewardedAds, iabOpt: args.iab, analytics: args.analytics,
            dialogFactory: args.dialogFactory);

          return new ScreensInitPartPony(screensArgs, ponyScreenArgs);
        },
        createPurchasesPart: screensPart => 
          new PurchasesInitPartPony(
            new PurchasesInitPartArgs(
              args,
              gameData.gameIAPs,
              screensPart
            ),
            screensPart
          )
      );
    }
  }
}
