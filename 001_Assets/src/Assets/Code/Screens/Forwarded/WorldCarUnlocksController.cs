/*
 * Drives the car-unlock panel: it picks which locked car is on offer and mirrors that choice into
 * carToUnlockUniqueId. It also wires the panel's unlock and rewarded-video buttons, and exposes
 * the coin-buy and unlock-all clicks as observables. A promotion car that is present and still
 * locked takes priority over the stored id; otherwise the stored id, or else a random locked car,
 * is used. When the offered car becomes unlocked, a new random locked car replaces it. Every
 * subscription and the binding are registered on the tracker, and Dispose releases them together.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens;
using Code.Screens.Forwarded;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
    public class WorldCarUnlocksController : IDisposable {
        /// <summary>
        /// Collects every subscription and the binding Init so that Dispose can end them all at
        /// once; anything subscribed without it would outlive this controller.
        /// </summary>
        readonly DisposableTracker tracker = new DisposableTracker();

        /// <summary>
        /// Car currently on offer, or None when no locked car is left. Writes to it are echoed into
        /// carToUnlockUniqueId by the subscription in the constructor.
        /// </summary>
        readonly IRxRef<Option<CarsSkinModel>> currentUnlockableCarRx;
        public Option<CarsSkinModel> currentUnlockableCar => currentUnlockableCarRx.value;
        /// <summary>
        /// True while the unlock animation runs; unlockClicked checks it to refuse re-entry.
        /// </summary>
        readonly IRxRef<bool> _isUnlockAnimating = RxRef.a(false);
        public IRxVal<bool> isUnlockAnimating => _isUnlockAnimating;
        public readonly CarUnlockBinding.Init carUnlockBinding;
        public readonly CarUnlocksController controller;

        public readonly com.beltelor.TLPLib.Reactive.IObservable<Unit> unlockCarWithCoins;
        public readonly com.beltelor.TLPLib.Reactive.IObservable<Unit> unlockAllContent;

        public WorldCarUnlocksController(
            ImmutableArray<CarsSkinModel> unlockableCars, IRxRef<Option<string>> carToUnlockUniqueId, CarUnlockBinding carUnlockContainer, 
            RewardedAds ads, string analyticsScreenName, Act<CarsSkinModel> onNewCarUnlocked, LORVARELAnalytics analytics, CarUnlocksController controller,
            Option<CarSelectScreen.GreedyGameCarSelectData> ggPromotionData, IRxVal<bool> inAppPurchasesEnabled, CarMaterialFactory carMaterialFactory
        ) {
            
            this.controller = controller;
            
            // Iterating the Option runs the body at most once, and only when the promotion car is
            // in the list and still locked. It then overwrites the stored id before that id is
            // read below.
            foreach (CarsSkinModel ggUnlockCar in tryGeneratePromotionUnlockableCar(unlockableCars, ggPromotionData)) 
                carToUnlockUniqueId.value = AnyExts.some(ggUnlockCar.binding.uniqueIdentifier);
            
            // Resolves the stored id to a model. If the id is None or matches no car in
            // unlockableCars, the fold falls back to a random locked car.
            var startingCar = carToUnlockUniqueId.value.flatMap(carUniqueId => unlockableCars.find(model => model.binding.uniqueIdentifier == carUniqueId));
            currentUnlockableCarRx = RxRef.a(startingCar.fold(
                () => tryGenerateNewUnlockableCar(unlockableCars),
                carSkinModel => AnyExts.some(carSkinModel)
            ));
            // Keeps the persisted id in step with the offered car, and writes None once no locked
            // car remains.
            currentUnlockableCarRx.subscribe(tracker, carSkinModelOpt => {
                carToUnlockUniqueId.value = carSkinModelOpt.map(carSkinModel => carSkinModel.binding.uniqueIdentifier);
            });
            
            // If model gets unlocked and this class is still alive...
            currentUnlockableCarRx.optFlatMap(model => model.isUnlocked).subscribe(tracker, opt => {
                // The body runs only when a car is offered and its isUnlocked value is present; a
                // false value is skipped.
                foreach (var unlocked in opt) {
                    if (!unlocked) continue;

                    var newUnlockableCarOpt = tryGenerateNewUnlockableCar(unlockableCars);
                    currentUnlockableCarRx.value = newUnlockableCarOpt;
                    // With no locked car left, the controller is asked to re-check availability.
                    if (newUnlockableCarOpt.isNone) controller.checkIfThereAreCarsAvailable();
                }
            });
            
            carUnlockBinding = new CarUnlockBinding.Init(
                carUnlockContainer,
                currentUnlockableCarRx,
                controller.carAvailableAt.map(availableAt => currentUnlockableCar.isSome.opt(availableAt)),
                ads.rewardedAdAvailable,
                controller.config.carUnlockPrice,
                ggPromotionData,
                carMaterialFactory
            ).track(tracker);
            unlockCarWithCoins = carUnlockBinding.buyWithCoins.onClick;
            // Shows or hides the unlock-all button's GameObject to follow inAppPurchasesEnabled.
            inAppPurchasesEnabled.subscribe(tracker, carUnlockBinding.unlockAll.gameObject.SetActive);
            unlockAllContent = carUnlockBinding.unlockAll.onClick;

            carUnlockBinding.unlockClicked.subscribe(tracker, _ => {
                // Ignores clicks while an animation is running, so one click cannot start a second
                // unlock sequence.
                if (isUnlockAnimating.value) return;
                // Order of the sequence: the flag is set before the animation plays, the unlock
                // callback runs after it, and playAppear is appended last.
                carUnlockBinding.backing.playUnlockAnimation()
                .PrependCallback(() => _isUnlockAnimating.value = true)
                .AppendCallback(() => {
                    // Acts on whichever car is offered when the animation ends.
                    foreach (var carsSkinModel in currentUnlockableCar) {
                        carsSkinModel.unlockPermanently();
                        controller.carUnlocked();
                        onNewCarUnlocked(carsSkinModel);
                        _isUnlockAnimating.value = false;
                    }
                })
                .Append(carUnlockBinding.backing.playAppear());
            });

            carUnlockBinding.watchVideo.onClick.subscribe(tracker, _ => {
                // showRewarded returns an Option; when it is None, no ad is shown and nothing is
                // reported.
                foreach (var result in ads.showRewarded(analyticsScreenName)) {
                    result.videoWatched.onComplete(watched => {
                        foreach (var carModel in currentUnlockableCar) {
                            // Only a fully watched video zeroes the timer, but a report is sent
                            // either way with the watched flag. It uses the car that is on offer
                            // when the video result completes.
                            if (watched) controller.setTimerToZero();
                            analytics.report(new AE_CarUnlockedByUser(
                                watched, controller.remainingUnlockTime, controller.currentPrice,
                                AE_UnlockedByUser.Method.RewardedAd,
                                carModel.binding.uniqueIdentifier
                            ));
                        }
                    });
                }
            });
        }

        static Option<CarsSkinModel> tryGeneratePromotionUnlockableCar(
            ImmutableArray<CarsSkinModel> carsList, Option<CarSelectScreen.GreedyGameCarSelectData> ggPromotionData
        ) {
            // Takes the promotion car's id and returns the matching car only if it is in carsList
            // and still locked; otherwise it returns None.
            return ggPromotionData.map(a => a.promoCarData.carBinding.uniqueIdentifier)
            .flatMap(id => carsList.find(model => model.isUnlocked.value == false && model.binding.uniqueIdentifier == id));
        }
        
        static Option<CarsSkinModel> tryGenerateNewUnlockableCar(ImmutableArray<CarsSkinModel> carsList) {
            // Filters the list to locked cars and picks one with random(). Callers treat a None
            // result as every car being unlocked.
            return carsList.Where(model => !model.isUnlocked.value).ToArray().random();
        }
        
        /// <summary>
        /// True only when the timer has run out, unlockedCarTimes is zero, and a car is on offer.
        /// For example, 0 ms left, a count of 0 and an offered car give true, while a count of 1
        /// gives false.
        /// </summary>
        public bool shouldForceUnlock() {
            return (
                (controller.remainingUnlockTime.millis <= 0) &&
                (controller.unlockedCarTimes.value == 0) &&
                currentUnlockableCar.isSome
            );
        }
        
        /// <summary>
        /// Ends every subscription registered on the tracker, including the binding Init.
        /// </summary>
        public void Dispose() {
            tracker.Dispose();
        }
    }
}
