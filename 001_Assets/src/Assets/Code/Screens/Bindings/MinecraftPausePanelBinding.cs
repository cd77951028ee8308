/*
 * Builds the pause panel's runtime behaviour: the tools, shop and settings tabs, a no-ads button,
 * a buy-coins dialog inside the shop tab, and an animated coin counter. Init reads the serialized
 * references from the MonoBehaviour and registers every subscription with one tracker. Dispose
 * releases that tracker and snaps the displayed coins to the saved amount. Tab selection goes
 * through a single reactive ref that is written by header clicks, by the shop tutorial reaching
 * its select stage and by a not-enough-money signal. One subscriber on that ref switches header
 * states and panels and records store views.
 */
using System;
using System.Collections;
using Assets.Code.Blocks;
using static Assets.Code.Init.ScreensInitPart;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.enums;
using Assets.modules.screen_controller;
using Code.Blocks;
using Code.Blocks.MinecraftUpgradables;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Components.sorting_layer;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Tween.fun_tween;
using UnityEngine;
using JetBrains.Annotations;

namespace Assets.Code.Screens.Bindings
{
    public class MinecraftPausePanelBinding : MonoBehaviour {
        [SerializeField, NotNull] private PausePanelBinding _pausePanelBinding;
        [SerializeField, NotNull] private MinecraftUpgradesAndConsumablesBinding minecraftUpgradesAndConsumablesBinding;
        [SerializeField]
        private Tab toolsTab, shopTab, settingsTab;
        [SerializeField, NotNull] private UIClickForwarder noAds;
        [SerializeField, NotNull] private UIClickForwarder mapButton;
        [SerializeField, NotNull] private UIClickForwarder _resetLevel;
        [SerializeField, NotNull] private MinecraftColorsSO minecraftColors;

        public PausePanelBinding pausePanelBinding => _pausePanelBinding;
        public UIClickForwarder resetLevel => _resetLevel;
        [SerializeField, NotNull] CanvasSortingLayer _tint;
        [SerializeField, NotNull] private Assets.modules.module_sounds.SoundInfo tabSelectSound;

        public CanvasSortingLayer tint => _tint;

        /// <summary>
        /// Pairs a tab header toggle with its content panel. Equality compares both fields, which
        /// is how Init decides which tab is the active one.
        /// </summary>
        [Serializable]
        public struct Tab : IEquatable<Tab> {
            [SerializeField, NotNull] ToggleBinding _header;
            [SerializeField, NotNull] GameObject _panel;

            public Tab(ToggleBinding _header, GameObject _panel) {
                this._header = _header;
                this._panel = _panel;
            }

            public override string ToString() =>
                $"Tab(_header: {_header}, _panel: {_panel})";

            public override int GetHashCode() {
                unchecked {
                    int hashCode = 0;
                    // Combines both references by multiplying by 397 and xoring; a null reference
                    // contributes 0.
                    hashCode = (hashCode * 397) ^ (_header != null ? _header.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (_panel != null ? _panel.GetHashCode() : 0);
                    return hashCode;
                }
            }

            public bool Equals(Tab other) =>
                _header.Equals(other._header) &&
                _panel.Equals(other._panel);

            public override bool Equals(object obj) {
                if (ReferenceEquals(null, obj)) return false;
                // A boxed object that is not a Tab returns false; a boxed Tab is unboxed and
                // compared by header and panel.
                return obj is Tab && Equals((Tab) obj);
            }

            public static bool operator ==(Tab left, Tab right) => left.Equals(right);
            public static bool operator !=(Tab left, Tab right) => !left.Equals(right);
            public ToggleBinding header => _header;
            public GameObject panel => _panel;
        }

        public class Init : IDisposable
        {
            private readonly MinecraftPausePanelBinding backing;
            public readonly PausePanelBinding pausePanelBinding;
            public com.beltelor.TLPLib.Reactive.IObservable<Consumable> purchasedConsumable =>
                upgradesAndConsumables.purchasedConsumable;
            [NotNull] public readonly MinecraftUpgradesAndConsumablesBinding.Init upgradesAndConsumables;
            private readonly GameCoinsModel gameCoins;
            /// <summary>
            /// Holds the running coin tween. It starts as F.emptyDisposable so that the first
            /// saved-coins update can dispose it before any tween exists.
            /// </summary>
            private IDisposable coinAnimationCoroutine = F.emptyDisposable;
            /// <summary>
            /// Owns every subscription and the buy-coins dialog created in the constructor, so
            /// Dispose releases all of them together.
            /// </summary>
            readonly IDisposableTracker tracker = new DisposableTracker();

            public CanvasSortingLayer tint => backing.tint;

            public com.beltelor.TLPLib.Reactive.IObservable<Unit> mapButtonClick => backing.mapButton.onClick;

            public void Dispose()
            {
                // Subscriptions stop first, so no new tween can start; then the display jumps to
                // the saved value and the running tween is stopped.
                tracker.Dispose();
                gameCoins.viewCoins = gameCoins.savedCoins;
                coinAnimationCoroutine.Dispose();
            }

            public Init(
                MinecraftPausePanelBinding backing, MinecraftUpgradeModels upgradeModels, IScreen<ScreensEnum> playScreen,
                BuyCoinsDialog createBuyCoinsDialog, GameCoinsModel gameCoins,
                IRxVal<bool> showNoAdsButton, com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream, Option<ITLPIAB> iab,
                Option<ShopTutorialTrigger.ShopTutorialParams> maybeShopTutorialParams,
                BlockGridManager blockGridManager, PrefVal<bool> shopTutorialFinished
            )
            {
                this.backing = backing;
                this.gameCoins = gameCoins;
                pausePanelBinding = backing._pausePanelBinding;

                // Each saved-coins change restarts a one-second linear tween from the currently
                // displayed value to the new saved value. A change that arrives mid-animation
                // therefore continues from where the counter is instead of jumping. Example: the
                // display shows 40 and saved becomes 100, so the counter climbs through ceiled
                // integers to 100 over one second.
                gameCoins.savedRx.subscribe(tracker, savedCoins => {
                    coinAnimationCoroutine.Dispose();
                    coinAnimationCoroutine = ASync.StartCoroutine(playTween(
                        Tweener.a(
                            TweenOps.tween(TweenOps.intCeiled, gameCoins.viewCoins, savedCoins, false, Eases.linear, 1f),
                            gameCoins.viewCoins, (c, _, __) => gameCoins.viewCoins = c
                        )
                    ));
                });

                // The dialog is parented to the shop tab's panel, so it is visible only while that
                // tab is active. Its callback ignores its argument.
                var buyCoinsDlg = createBuyCoinsDialog(
                    playScreen, backing.shopTab.panel.transform, _ => { }
                );
                tracker.track(buyCoinsDlg);

                // The button's visibility follows the flag, and each click is checked against the
                // flag's current value again before the event is pushed.
                showNoAdsButton.subscribe(tracker, backing.noAds.gameObject.SetActive);
                backing.noAds.onClick
                    .filter(_ => showNoAdsButton.value)
                    .subscribe(tracker, _ => eventStream.push(ScreenEventNoAdsClicked.instance));

                var tabs = new[] {backing.toolsTab, backing.shopTab, backing.settingsTab};
                upgradesAndConsumables = new MinecraftUpgradesAndConsumablesBinding.Init(
                    backing.minecraftUpgradesAndConsumablesBinding, upgradeModels, gameCoins,
                    backing.minecraftColors, tracker, maybeShopTutorialParams, blockGridManager
                );
                // This is true once the tutorial is finished, or while a tutorial exists and is in
                // any state other than SelectStage. It is false when the tutorial is unfinished
                // and no tutorial init exists.
                var showShopTutorial = shopTutorialFinished
                    .zip(upgradesAndConsumables.maybeShopTutorialInit.map(_ => _.state).extract(), (tutorialFinished, maybeShopState) =>
                        tutorialFinished ||
                        maybeShopState.fold(false, _state => _state != ShopTutorialTrigger.Init.State.SelectStage)
                    );
                // When this is false, the shop and tools headers are hidden and only the settings
                // header is left as it was.
                showShopTutorial.subscribe(tracker, active => {
                    backing.shopTab.header.gameObject.SetActive(active);
                    backing.toolsTab.header.gameObject.SetActive(active);
                });
                // The first tab is tools when the tools header is visible and settings otherwise,
                // so the initially selected tab matches a visible header.
                var selectedTab = RxRef.a(showShopTutorial.value
                        ? backing.toolsTab
                        : backing.settingsTab
                );
                // This loop runs zero or one time over the option. Whenever the tutorial enters
                // SelectStage, the tools tab is forced open.
                foreach (var init in upgradesAndConsumables.maybeShopTutorialInit) {
                    init.state.subscribe(
                        tracker, _state => {if (_state == ShopTutorialTrigger.Init.State.SelectStage) selectedTab.value = backing.toolsTab;}
                    );
                }
                // Failing to afford a purchase switches to the shop tab, where the buy-coins
                // dialog lives.
                upgradesAndConsumables.notEnoughMoneyForPurchasing.subscribe(
                    tracker, _ => selectedTab.value = backing.shopTab
                );

                // Merges the three headers' click streams into one stream of the clicked Tab.
                // Every click plays the tab sound and then writes the selection.
                tabs.map(tab => 
                    tab.header.uiClick.map(_ => tab)
                ).joinAll().subscribe(tracker, (tab) =>
                {
                    backing.tabSelectSound.play();
                    selectedTab.value = tab;
                });
                selectedTab.subscribe(tracker, activatedTab => {
                    // purchase view tracking
                    if (activatedTab == backing.settingsTab || activatedTab == backing.shopTab) {
                        // These nested loops unwrap the optional billing service, its current
                        // billing-support value and the inner option. A store view is tracked only
                        // when all three are present.
                        foreach (var iab_ in iab) {
                            foreach (var maybeSupported in iab_.billingSupported.value) {
                                foreach (var i in maybeSupported) {
                                    i.trackStoreView();
                                }
                            }
                        }
                    }
                    // Only the tab equal to the selected one ends with its header enabled and its
                    // panel shown; every other tab is switched off.
                    foreach (var tab in tabs) {
                        var active = tab == activatedTab;
                        tab.header.setEnabled(active);
                        tab.panel.SetActive(active);
                    }});
            }

            /// <summary>
            /// Advances the tween by hand over an interval timed in real time that pauses while an
            /// ad is showing. On each frame it sets the elapsed time to duration times progress.
            /// The call after the loop sets the full duration, so the counter ends exactly on the
            /// target value.
            /// </summary>
            static IEnumerator playTween(TweenTimelineElement t) {
                foreach (var progress in new CoroutineInterval(t.duration.seconds(), TimeContext.realTimeButPauseWhenAdIsShowing)) {
                    t.setRelativeTimePassed(0f, t.duration * progress.value, true, false);
                    yield return null;
                }
                t.setRelativeTimePassed(0f, t.duration, true, false);
            }
        }
    }
}
