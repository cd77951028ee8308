/*
 * Shows a daily reward screen: a strip of five day cards around the player's streak day, lets the
 * player collect that day's coins or surprise box, flies the reward to the coin counter or box
 * button, and then hands over to the next screen. The MonoBehaviour holds the serialized prefabs
 * and tween settings, and the nested Init does the work, ticking through the behaviour's Update
 * via an event. updateForChangeScreen rebuilds the cards and sets the current day, and onEnter
 * then starts the intro; play reads currentDay, so the cards have to be built first. Collecting
 * claims the reward in the model, runs the move and scale tweens, and ends in outro, whose
 * outroComplete signal triggers the screen change.
 */
using Assets.modules.screen_controller;
using Assets.Code.Currency;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Utils;
using Assets.modules.module_sounds;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.animations;
using com.beltelor.TLPLib.Components.dispose;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Pools;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.validations;
using System;
using System.Collections.Generic;
using Assets.Code.Screens;
using Assets.Code.Daily;
using Assets.Code.Models;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;
using DefaultScreen = Assets.Code.Screens.DefaultScreen;
using AdvancedInspector;
using com.beltelor.TLPLib.Extensions;
using static com.beltelor.TLPLib.Functional.F;
using static com.beltelor.TLPLib.Extensions.AnyExts;
using static Assets.Code.Screens.enums.ScreensEnum;

namespace Assets.Code.Daily {
    /// <summary>
    /// Serialized holder for prefabs and tween settings; its Update only forwards to onUpdate,
    /// which lets Init tick timers without being a MonoBehaviour itself.
    /// </summary>
    public class DailyRewards : ScreenBehaviour, IMB_Update {
        const string GROUP_SCALE_DOWN = "Scale Down";
        const string GROUP_MOVE_DAY_TO_CENTER = "Move Current Day to Center";
        const string GROUP_OUTRO_CURRENT_DAY_SCALE_DOWN = "Outro - current day scale down";

        [SerializeField] [NotNull] DailyRewardDayBinding dayBindingPrefab;
        [SerializeField] [NotNull] Transform horizontalLine;
        [SerializeField] [NotNull] UIClickForwarder collect;
        [SerializeField] [NotNull] SinusoidScale collectSinusoidScale;
        [SerializeField] [NotNull] GameObject boxPrefab;

        [SerializeField] [NotNull] NotificationTextsLists localNotificationTexts;

        /// <summary>
        /// Each read picks a new random title and text, and falls back to the two given strings
        /// when a list is empty or the pick throws.
        /// </summary>
        public NotificationTexts notificationTexts
            => localNotificationTexts
                .randomLocalNotificationText(
                    "You've got a gift!",
                    "Click on me and claim it now."
                );

        /// <summary>
        /// Tween used to shrink the whole card strip to zero when a reward is claimed.
        /// </summary>
        [SerializeField, Group(GROUP_SCALE_DOWN)] float scaleDownDuration = .25f;
        [SerializeField, Group(GROUP_SCALE_DOWN)] Ease scaleDownEase = Ease.InCubic;

        /// <summary>
        /// Tween used in outro to shrink the claimed card before it is destroyed.
        /// </summary>
        [SerializeField, Group(GROUP_OUTRO_CURRENT_DAY_SCALE_DOWN)]
        float outroCurrentDayScaleDownDuration = .25f;
        [SerializeField, Group(GROUP_OUTRO_CURRENT_DAY_SCALE_DOWN)]
        Ease outroCurrentDayScaleDownEase = Ease.Linear;

        /// <summary>
        /// Tween that slides the claimed card to the middle slot when it is not already there.
        /// </summary>
        [SerializeField, Group(GROUP_MOVE_DAY_TO_CENTER)]
        float moveDayToCenterDuration = .5f;
        [SerializeField, Group(GROUP_MOVE_DAY_TO_CENTER)]
        Ease moveDayToCenterEase = Ease.InOutBounce;

        /// <summary>
        /// Screen logic for the daily rewards; it is built once, and the card strip is rebuilt on
        /// every updateForChangeScreen call.
        /// </summary>
        public class Init : DefaultScreen, GameUsableScreen, IScreenWithCoinsView {
            readonly DailyRewards backing;
            readonly FKRsStateModel gameModel;
            readonly GameCoinsView.Init gameCoinsView;
            readonly BuyBoxButton.Init buyBoxButton;
            readonly Subject<Unit> backButtonClicked = new Subject<Unit>();

            DailyRewardsModel dailyRewardsModel => gameModel.dailyRewardsModel;
            GameCoinsModel gameCoinsModel => gameModel.gameCoins;
            GameFreeBoxesModel gameFreeBoxesModel => gameModel.gameFreeBoxes;

            /// <summary>
            /// Cards in left-to-right order; currentDayIndex indexes this list, so currentDay is
            /// only valid after reinit has filled it.
            /// </summary>
            readonly List<DailyRewardDayBinding> days = new List<DailyRewardDayBinding>();
            /// <summary>
            /// Running coin counter timers, ticked each frame by onUpdate and removed once their
            /// update call returns true.
            /// </summary>
            readonly List<TimerData> numbers = new List<TimerData>();
            /// <summary>
            /// Stays false until the coin fly animation starts, then is exposed through
            /// coinsViewEnabled.
            /// </summary>
            readonly IRxRef<bool> _coinsViewEnabled = RxRef.a(false);
            /// <summary>
            /// Emitted by outro after the claimed card is destroyed; updateForChangeScreen turns it
            /// into a screen change.
            /// </summary>
            readonly Subject<Unit> outroComplete = new Subject<Unit>();

            readonly com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream;

            /// <summary>
            /// Captured at construction so reinit can undo the scale-to-zero tween from a previous
            /// claim.
            /// </summary>
            readonly Vector3 originalTransformScale;

            public override bool recordInHistory(IScreen<ScreensEnum> newScreen) => false;
            public override bool backButtonEnabled => false;
            public override GameObject gameObject => backing.gameObject;

            readonly Option<SoundInfo> getBackForMoreCoinsSound;
            readonly GameObjectPool<GameObject> coinPool;
            readonly GameObjectPool<GameObject> boxPool;
            readonly Audio coinCollectAudio;

            int currentDayIndex;
            DailyRewardDayBinding currentDay => days[currentDayIndex];

            public void Dispose() {}

            /// <summary>
            /// With five cards the middle slot is index 2, where the current day sits once the
            /// streak is at least 2.
            /// </summary>
            const int SHOWN_DAYS = 5;
            const int MID_DAY_INDEX = SHOWN_DAYS / 2;

            public Init(
                DailyRewards backing,
                FKRsStateModel gameModel,
                GameCoinsView.Init gameCoinsView,
                BuyBoxButton.Init buyBoxButton,
                Audio coinCollectAudio,
                com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream,
                Option<SoundInfo> getBackForMoreCoinsSound,
                GameObjectPool<GameObject> coinPool
            ) : base(DailyReward, null) {
                this.backing = backing;
                this.gameModel = gameModel;
                this.gameCoinsView = gameCoinsView;
                this.buyBoxButton = buyBoxButton;
                this.coinCollectAudio = coinCollectAudio;
                this.eventStream = eventStream;
                this.getBackForMoreCoinsSound = getBackForMoreCoinsSound;
                this.coinPool = coinPool;
                // Unlike coinPool, which is passed in, the box pool is created here from the
                // serialized box prefab.
                this.boxPool = GameObjectPool.a(
                    GameObjectPool.Init<GameObject>.withReparenting(
                        $"Box {nameof(GameObjectPool)}",
                        () => Instantiate(backing.boxPrefab),
                        null, null, true
                    )
                );

                backing.collectSinusoidScale.enabled = false;
                // Read before any tween has run, so it is the scale reinit restores.
                originalTransformScale = backing.transform.localScale;

                // Hooks the behaviour's per-frame Update so the coin counter timers advance.
                backing.onUpdate += onUpdate;
            }

            public Init updateForChangeScreen(GameUsableScreen nextScreen) {
                reinit();

                // One-shot: after the outro, unblocks the screen events that play blocked and asks
                // for nextScreen. The subscription lives as long as the game object.
                outroComplete.subscribeForOneEvent(
                    backing.gameObject.asDisposableTracker(),
                    _ => {
                        _blockScreenEvents.value = false;
                        eventStream.push(
                            new ScreenEventChangeToScreen(nextScreen)
                        );
                    }
                );

                return this;
            }

            public override void onEnter() {
                base.onEnter();
                play();
            }

            void reinit() {
                // Clears the cards from the previous run; the Unity null check skips cards already
                // destroyed, such as the one outro removed.
                foreach (var day in days) if (day) Destroy(day.gameObject);
                days.Clear();
                numbers.Clear();
                backing.transform.localScale = originalTransformScale;

                var streakDayCount = dailyRewardsModel.streakLength;
                // Window offset that keeps the current day in the middle. Streak 7 gives offset 5,
                // so days 6 to 10 are shown and uiDayIndex 7 lands at i = 2; streak 1 gives offset
                // 0 and the current day at i = 1.
                var streakCount = Math.Max((int)streakDayCount - MID_DAY_INDEX, 0);

                // Coin icon tiers start at the window offset, so later days show higher tiers; box
                // tiers always start at 0.
                var coinTierIdx = streakCount;
                var boxTierIdx = 0;
                for (var i = 0; i < SHOWN_DAYS; i++) {
                    var day = backing.dayBindingPrefab
                        .clone(parent: backing.horizontalLine);

                    days.Add(day);

                    var uiDayIndex = i + streakCount;
                    var dayIndex = uiDayIndex + 1;

                    day.gameObject.SetActive(true);
                    day.dayText.text = $"Day {dayIndex}";

                    var rewardConfig = dailyRewardsModel.getDailyRewardByDay(dayIndex);

                    // Only earlier days get a checkmark here; the current day's checkmark is
                    // revealed with an animation by play.
                    day.checkmark.SetActive(streakDayCount > uiDayIndex);
                    if (streakDayCount == uiDayIndex) {
                        // Current day
                        day.activeBackground.SetActive(true);
                        currentDayIndex = i;

                        (backing.collect.onClick | backButtonClicked)
                            .subscribeForOneEvent(
                                backing.gameObject.asDisposableTracker(),
                                _ => onCollectClicked(rewardConfig)
                            );
                    }
                    day.passiveBackground.SetActive(streakDayCount != uiDayIndex);

                    foreach (var coinReward in rewardConfig.reward.leftValue) {
                        // Tier index is clamped to the last tier, so long streaks reuse the top
                        // icon.
                        day.coinRewardTiers[Math.Min(coinTierIdx, day.coinRewardTiers.Count - 1)].SetActive(true);
                        day.dayAmount.text = $"+ {coinReward.amount}";
                        coinTierIdx++;
                    }

                    // A box reward overwrites the amount text and uses its own tier counter.
                    if (rewardConfig.reward.isRight) {
                        day.boxesRewardTiers[Math.Min(boxTierIdx, day.boxesRewardTiers.Count - 1)].SetActive(true);
                        day.dayAmount.text = $"Suprise Box!";
                        boxTierIdx++;
                    }
                }
            }

            void onCollectClicked(DailyRewardsModel.DailyReward rewardConfig) {
                var coinTransferAnimationDuration = 2.seconds();
                foreach (var coinReward in rewardConfig.reward.leftValue) {
                    // The saved coin total is written to disk right away; viewCoins, the shown
                    // count, only rises once the coins arrive.
                    gameCoinsModel.savedCoins += coinReward.amount;
                    gameCoinsModel.saveOnDisk();

                    onRewardClaim().onComplete(_ => {
                        _coinsViewEnabled.value = true;

                        // After the claim tweens, 15 coin objects fly from the claimed card to the
                        // coin view's icon over two seconds.
                        CoinTransferAnimation.spawnNewCoins(
                            15, coinTransferAnimationDuration, some(coinCollectAudio),
                            currentDay.transform, coinPool, () => gameCoinsView.iconPosition
                        ).subscribeForOneEvent(
                            backing.gameObject.asDisposableTracker(),
                            __ => {
                                // Counter timer starting at zero with coinReward.amount as target;
                                // its done event starts outro, so for coins the outro waits for
                                // the counter.
                                var timer = new TimerData(
                                    Ref.a(0), coinReward.amount, 1f
                                );
                                timer.done += outro;
                                numbers.Add(timer);

                                gameCoinsModel.viewCoins += coinReward.amount;
                            }
                        );
                    });
                }

                foreach (var boxReward in rewardConfig.reward.rightValue) {
                    // Shows the box button first, because it is the target the boxes fly to.
                    buyBoxButton.isActive.value = true;

                    var amount = boxReward.amount;

                    gameFreeBoxesModel.savedBoxes += amount;

                    onRewardClaim().onComplete(__ => {
                        // Spawns one pooled box object per box won, flying to the box button.
                        CoinTransferAnimation.spawnNewCoins(
                            amount, coinTransferAnimationDuration, some(coinCollectAudio),
                            currentDay.transform, boxPool, () => buyBoxButton.transform.position
                        ).subscribeForOneEvent(
                            backing.gameObject.asDisposableTracker(),
                            _ => gameFreeBoxesModel.viewBoxes++
                        );

                        // Boxes have no counter timer, so outro starts on a fixed delay: two
                        // seconds of flight plus 500 ms, 2.5 s in all.
                        ASync.WithDelay(
                            coinTransferAnimationDuration + 500.millis(),
                            outro
                        );
                    });
                }
            }

            /// <summary>
            /// Marks the reward claimed in the model before the animation, so the claim does not
            /// depend on the tweens finishing.
            /// </summary>
            Future<Unit> onRewardClaim() {
                dailyRewardsModel.claimReward();

                return onRewardClaimAnimation();
            }

            Future<Unit> onRewardClaimAnimation() =>
                Future<Unit>.async(
                    promise => {

                        // Reparenting out of the strip keeps the claimed card full size while the
                        // strip scales to zero.
                        currentDay.transform.SetParent(backing.transform.parent);
                        currentDay.checkmarkBox.gameObject.SetActive(false);
                        currentDay.checkmark.SetActive(false);

                        backing.transform
                            .DOScale(Vector3.zero, backing.scaleDownDuration)
                            .SetEase(backing.scaleDownEase);

                        // The card is already in the middle slot, so the promise completes at once
                        // without a move tween.
                        if (currentDayIndex == MID_DAY_INDEX) {
                            promise.complete(unit);
                            return;
                        }

                        // The target is the middle card's position when the tween is created,
                        // before the strip's scale-down moves it.
                        currentDay.transform
                            .DOMove(days[MID_DAY_INDEX].transform.position,
                                backing.moveDayToCenterDuration, false
                            )
                            .SetEase(backing.moveDayToCenterEase)
                            .OnComplete(() => promise.complete(unit));
                    }
                );

            /// <summary>
            /// Shrinks and destroys the claimed card, then signals outroComplete for the screen
            /// change.
            /// </summary>
            void outro() {
                currentDay.transform
                    .DOScale(Vector3.zero, backing.outroCurrentDayScaleDownDuration)
                    .SetEase(backing.outroCurrentDayScaleDownEase)
                    .OnComplete(() => {
                        Destroy(currentDay.gameObject);
                        outroComplete.push(unit);
                    });
            }

            void play() {
                // Screen events stay blocked until the outroComplete handler from
                // updateForChangeScreen unblocks them.
                _blockScreenEvents.value = true;
                // The collect button starts hidden and only grows in after the checkmark
                // animation.
                backing.collect.transform.localScale = Vector3.zero;

                getBackForMoreCoinsSound.playIfSet();

                // Deferred by one frame, then the checkmark grows in, followed by the collect
                // button, and only then does its pulsing start.
                ASync.NextFrame(() => {
                    currentDay.checkmark.transform.localScale = Vector3.zero;
                    currentDay.checkmark.gameObject.SetActive(true);

                    currentDay.checkmark.transform
                        .DOScale(Vector3.one, .25f)
                        .SetEase(Ease.InSine)
                        .OnComplete(() => {
                            backing.collect.transform
                                .DOScale(Vector3.one, .25f)
                                .SetEase(Ease.InSine)
                                .OnComplete(() => backing.collectSinusoidScale.enabled = true);
                        });
                });
            }

            void onUpdate() {
                // RemoveAll advances every timer and drops each one whose update returns true.
                if (numbers.nonEmpty())
                    numbers.RemoveAll(time => time.update());
            }

            /// <summary>
            /// A back press is turned into a collect through the merged subscription made in
            /// reinit; it returns true.
            /// </summary>
            public override bool handleBack() {
                backButtonClicked.push(unit);
                return true;
            }

            public Option<IScreenWithCoinsView> asScreenWithCoinsView => some<IScreenWithCoinsView>(this);
            public IRxVal<bool> coinsViewEnabled => _coinsViewEnabled;
        }

        /// <summary>
        /// Forwards Unity's per-frame Update to the Init that subscribed, if any.
        /// </summary>
        public void Update() => onUpdate?.Invoke();

        event Action onUpdate;
    }

    [Serializable]
    public class NotificationTextsLists {
        [SerializeField] [NonEmpty] List<string> titles;
        [SerializeField] [NonEmpty] List<string> texts;

        /// <summary>
        /// Picks one random title and one random text; any exception is logged and the given
        /// defaults are returned.
        /// </summary>
        public NotificationTexts randomLocalNotificationText(string defaultTitle, string defaultText) {
            try {
                // random yields none on an empty list, and getOrThrow then throws, which the catch
                // below turns into the defaults.
                var title = titles.random().getOrThrow($"{nameof(WorldBinding)}#{nameof(titles)} is empty!");
                var text = texts.random().getOrThrow($"{nameof(WorldBinding)}#{nameof(texts)} is empty!");
                return new NotificationTexts(title, text);
            } catch (Exception e) {
                Log.d.error(e);
                return new NotificationTexts(defaultTitle, defaultText);
            }
        }
    }
}
