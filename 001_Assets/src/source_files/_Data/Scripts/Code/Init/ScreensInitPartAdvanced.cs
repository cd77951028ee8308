/*
 * Adds a fuel-limited advanced game mode on top of the shared screen setup. After the base init
 * runs, it casts the level-select and level-finished screens to their advanced variants, wires car
 * clicks, and hands the advanced model to advanced elements on every screen. Refill and
 * finished-level screen events are handled here before the base handler gets the event. A level
 * loads only while fuel is above zero, and `useFuel` is called only after the load succeeds.
 */
using System.Collections.Immutable;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.PlayUI;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELGame.user_consent;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using UnityEngine;

namespace Assets.Code.Init {
	public class ScreensInitPartAdvanced : ScreensInitPart {
		readonly DataForGameTypeAdvanced gameData;
		readonly AdvancedGameModel model;
		/// <summary>
		/// Set in `init` and left unset until then, so refill handling, `nextLevel` and level
		/// loading depend on `init` having run.
		/// </summary>
		LevelSelectScreenAdvanced.Init levelSelect;
		LevelFinishedScreenAdvanced.Init advancedFinishScreen;

		/// <summary>
		/// The base class gets an empty list of extra lazy screens.
		/// </summary>
		public ScreensInitPartAdvanced(
			ScreensInitPartArgs baseArgs,
			DataForGameTypeAdvanced gameData, AdvancedGameModel model
		) : base(baseArgs, ImmutableList<LazyVal<IScreen<ScreensEnum>>>.Empty) {
			this.gameData = gameData;
			this.model = model;
		}

		public override void init(
			Camera canvasCamera,
			ControllerMouseCursor.Init controllerMouseCursor,
			IRxRef<bool> cmcInScreens,
			Promise<System.Fn<CurrentScreenInfo>> screenDataP,
			ITiming timing,
			IRxVal<bool> subscribedToValsaViaKids,
			IRxRef<float> cameraBackgroundScale,
			DataCollectionConsent lawSet
		) {
			base.init(canvasCamera, controllerMouseCursor, cmcInScreens, screenDataP,
				timing, subscribedToValsaViaKids, cameraBackgroundScale, lawSet);

			// `strict.value` forces the lazy screen, and the cast throws if the configured screen
			// is not the advanced variant.
			levelSelect = (LevelSelectScreenAdvanced.Init) screens.levelSelect.strict.value;
			advancedFinishScreen = (LevelFinishedScreenAdvanced.Init) screens.levelFinished.strict.value;

			// The car-click subscription starts only once the car-select screen has loaded, and it
			// lives as long as `tracker`.
			screens.carSelect.onComplete(screen => {
				screen.flatMap(a => a.carClick).subscribe(tracker, selectACar);
			});
		}

		protected override void runOnEveryScreen(IScreen<ScreensEnum> screen) {
			base.runOnEveryScreen(screen);
			// Passing `true` also reaches inactive children, so hidden panels get the model too.
			var advancedElements = screen.gameObject.GetComponentsInChildren<IAdvancedScreenElement>(true);
			foreach (var element in advancedElements) element.initAdvanced(model);
		}

		protected void onAdvancedLevelCompleted(LevelCompletedAdvancedData data) {
			var advancedLevelResult = selectedWorld.value.advancedLevelCompleted(selectedLevelNumber, data);
			// Fuel is granted only when the level is won and the model enables win rewards.
			if (data.levelCompleteData.commonData.state.isWon() && model.rewardFuelOnWin) model.gotFuel();
			// The world result is computed first so the finish screen can show it, then the common
			// data goes through normal-mode completion.
			advancedFinishScreen.prepareForShowing(selectedLevelNumber, data, advancedLevelResult);
			onNormalModeLevelCompleted(data.levelCompleteData.commonData);
		}

		protected override bool handleScreenEvent(ScreenEvent evt) {
			// The `foreach` over an option acts as a type match and runs at most once.
			foreach (var refillClicked in F.opt(evt as ScreenEventRefillClicked)) {
				switch (refillClicked.mode) {
					case ScreenEventRefillClicked.Mode.Free:
						model.fullRefill();
						break;
					case ScreenEventRefillClicked.Mode.Buy:
						foreach (var iab in iabOpt) {
							// Billing support is a nested option that is flattened here. If it is
							// absent, a connection dialog is shown instead of the purchase.
							iab.billingSupported.value
								.flatMap(a => a)
								.voidFold(
									() => dialogFactory.strict.createShortInfo(
										"Connection problem.\nTry again later."),
									_iab => PurchasesInitPart.purchaseItem(
													sc, false, analytics, _iab, gameData.refillFuel, screens, dialogFactory, null
												)
												.onComplete(success => {
													// Fuel is refilled only after a successful purchase.
													if (success) model.fullRefill();
												}));
						}
						break;
					case ScreenEventRefillClicked.Mode.WatchAd:
						// With no ad available, an info dialog is shown. Fuel is granted and the
						// panel hidden only when the video was fully watched.
						adsPart.rewardedAds.showRewarded(refillClicked.analyticsScreenName).voidFold(
								() => dialogFactory.strict.createShortInfo(
									"No videos available.\nTry again later."
								), result => {
									var future = result.videoWatched;
									future.onComplete(success => {
										if (success) {
											model.gotFuel();
											levelSelect.hideRefillPanel();
										}
									});
								});
						break;
					default:
						Log.d.error($"Unknown mode '{refillClicked.mode}' for {refillClicked}!");
						// An unknown mode is logged and reported as unhandled, without falling
						// back to the base handler.
						return false;
				}
				return true;
			}

            foreach ( var levelFinished in F.opt(evt as ScreenEventFinishedAdvancedLevel) ) {
                onAdvancedLevelCompleted(levelFinished.levelData);
				return true;
			}
			
			return base.handleScreenEvent(evt);
		}

		protected override void nextLevel() {
			// The current screen is popped first, so the info panel for the next level opens on
			// the level-select screen.
			sc.back();
			levelSelect.showLevelInfoPanel(selectedLevelNumber.next);
		}

		protected override void loadSelectedLevelNormal(bool firstTimeExperience = false) {
			// This is an exact zero check, so with `currentFuel` at 0 the refill panel opens and
			// nothing loads.
			var noFuel = model.currentFuel.value == 0;
			if (noFuel) {
				levelSelect.showRefillPanel();
			} else {
				var world = selectedWorld.value;
				var playUIPrefab = (AdvancedPlayUI) world.binding.playUIPrefab;
				var initParams =
					new Either<NormalLevelInitParams, AdvancedLevelInitParams>(
						new AdvancedLevelInitParams(
							TagPrefab.a((AdvancedCar) carPhysics),
							playUIPrefab,
							world.binding.getAchievements(selectedLevelNumber)
						)
					);
				var success = loadLevelNormal(selectedLevelNumber, world, selectedCarModel, firstTimeExperience, initParams);
				if (success) model.useFuel();
			}
		}

		protected override Option<BuyCoinsDialog> createBuyCoinsDialog() => F.none_;
	}
}
