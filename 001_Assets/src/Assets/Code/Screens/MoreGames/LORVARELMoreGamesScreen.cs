/*
 * Builds a cross-promotion screen that lists other games in a scrolling grid and opens a details
 * popup for a chosen one. InitBase holds the long-lived scene component and services and creates
 * one Init per visit through switchTo. Init either opens one requested game's popup at once or
 * waits for the promo config future and builds a GameItem per app for the dynamic layout. Every
 * button's icon download goes through one static queue shared by all instances, which starts each
 * fetch by forcing the button's lazy URL. Init registers subscriptions, items and the layout in a
 * DisposableTracker, so disposing the Init releases them together.
 */
using System;
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.UI;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.ui;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Pools;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

using Object = UnityEngine.Object;
using Smooth.Dispose;
using com.beltelor.TLPLib.Logger;
using UnityEngine.UI;

namespace Assets.Code.Screens.MoreGames {
  public class LORVARELMoreGamesScreen : ScreenBehaviour {
    [SerializeField, NotNull, FormerlySerializedAs("selectedGamePopup")] private SelectedGamePopup _selectedGamePopup;
    [SerializeField, NotNull] private GamePlaceBinding prefabBinding;
    [SerializeField, NotNull] private UIClickForwarder home;
    [SerializeField, NotNull] private DynamicVerticalLayout dynamicLayout;
    [SerializeField, NotNull] private ControllerScrollingGameObject _controllerScrolling;
    [SerializeField, NotNull] private GameObject topBar;

    /// <summary>
    /// Fixed size that every grid item reports to the dynamic layout: 350 units tall and a quarter
    /// of the layout width.
    /// </summary>
    const float PART_LAYOUT_ITEM_HEIGHT = 350;
    static readonly Percentage PART_LAYOUT_ITEM_WIDTH = new Percentage(.25f);

    /// <summary>
    /// Stored on each popup and read by closeSelectedGamePopup: CLOSE_POP_UP makes back only close
    /// the popup, while BACK_TO_HOME_SCREEN lets back fall through to the screen's own handling.
    /// </summary>
    public enum BackButtonBehavior : byte { CLOSE_POP_UP, BACK_TO_HOME_SCREEN }

    public class InitBase : DefaultScreen {
      private readonly LORVARELAnalytics analytics;
      private readonly LORVARELMoreGamesScreen backing;
      private readonly Promise<Unit> buildButtonsGate;
      private readonly ControllerScrolling.Init controllerScrolling;
      private readonly IDelayedInitSubsystem<TLPXPromoStatefulConfig> xpromoConfig;
      private readonly com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream;
      private readonly Camera canvasCamera;
      private readonly IRxVal<ScreenPosition> mouse;
      private readonly IRxVal<bool> subscribedToValsaViaKids;

      public InitBase(
        LORVARELMoreGamesScreen backing, LORVARELAnalytics analytics, IDelayedInitSubsystem<TLPXPromoStatefulConfig> xpromoConfig,
        com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream, Camera canvasCamera, IRxVal<ScreenPosition> mouse,
        IRxVal<bool> subscribedToValsaViaKids
      ) : base(ScreensEnum.MoreGames, null) {
        this.backing = backing;
        this.analytics = analytics;
        this.xpromoConfig = xpromoConfig;
        this.eventStream = eventStream;
        this.canvasCamera = canvasCamera;
        this.mouse = mouse;
        this.subscribedToValsaViaKids = subscribedToValsaViaKids;
      }

      public GameObject topBar { get { return backing.topBar; } }

      public override bool backButtonEnabled { get { return false; } }

      public override GameObject gameObject { get { return backing.gameObject; } }

      /// <summary>
      /// Builds a button for a slot supplied by the caller rather than taken from this screen's
      /// pool. The icon download is queued in the shared queue, and disposing the returned Init
      /// destroys the slot's GameObject instead of returning it anywhere.
      /// </summary>
      public static GamePlaceBinding.Init prepareButtonForStartScreen(
        TLPXPromoSharedConfig sharedConfig,
        XPromoGridButtonStatefulSettings appStatefulSettings,
        GamePlaceBinding gamePlaceSpot, IRxVal<bool> showInstallBadge, Act<Future<Texture2D>> openGame
      ) {
        var button = CrossPromoButton.create(sharedConfig, appStatefulSettings.gridButtonSettings);
        var newGameRx = appStatefulSettings.isNew;
        var gameName = appStatefulSettings.gridButtonSettings.name;
        texture2dQueue.enqueue(button);
        return new GamePlaceBinding.Init(
          Disposable.unpooled(
            gamePlaceSpot,
            g => Destroy( g.gameObject )
          ),
          button.texture, gameName, newGameRx, showInstallBadge, openGame
        );
      }

      public Init switchTo(
        IUsableScreen<ScreensEnum> switchFrom, 
        Option<ScreenEventMoreGamesClicked.XPromoGameData> gameToOpen
      ) => new Init(this, switchFrom, gameToOpen);
      
      public Option<IScreenWithCoinsView> asScreenWithCoinsView { get { return F.none_; } }
      
      /// <summary>
      /// Shared by every button of every instance. The worker forces the lazy URL, which lets the
      /// texture future chained on url.asFuture() go ahead, and it returns that future so the queue
      /// can tell when the download ends. The 2 is the count of downloads the queue runs at a time.
      /// </summary>
      private static readonly ASyncNAtATimeQueue<CrossPromoButton, Texture2D> texture2dQueue =
        ASyncNAtATimeQueue.a<CrossPromoButton, Texture2D>(
          buttton => { 
            buttton.url.strict.forSideEffects();
            return buttton.texture;
          },
          2
          );

      struct CrossPromoButton : IEquatable<CrossPromoButton> {
        public readonly LazyVal<Url> url;
        public readonly Future<Texture2D> texture;
        
        public static CrossPromoButton create(TLPXPromoSharedConfig config, XPromoGridButtonSettings buttonSetting) {
          // The texture future is chained on the lazy URL, so fetching waits until something
          // forces the URL, which the shared queue does. The fetch cannot be cancelled and its
          // errors are dropped from the future.
          var url = F.lazy(() => config.baseUrl + buttonSetting.iconUrl);
          var texture = url.asFuture().flatMap(url1 => PromoImageFetcher.fetch( url1 ).asNonCancellable().dropError());
          return new CrossPromoButton( url, texture );
        }
      
        public CrossPromoButton(LazyVal<Url> url, Future<Texture2D> texture) {
          this.url = url;
          this.texture = texture;
        }

        public override string ToString() {
          return $"CrossPromoButton(url: {url}, texture: {texture})";
        }

        /// <summary>
        /// Combines both fields with a multiply-by-397 and XOR scheme; a default struct has a null
        /// url, which hashes as 0.
        /// </summary>
        public override int GetHashCode() {
          unchecked {
            var hashCode = 0;
            hashCode = (hashCode*397) ^ (url == null ? 0 : url.GetHashCode());
            hashCode = (hashCode*397) ^ texture.GetHashCode();
            return hashCode;
          }
        }

        public bool Equals(CrossPromoButton other) {
          return url.Equals(other.url) && texture.Equals(other.texture);
        }

        public override bool Equals(object obj) {
          if (ReferenceEquals(null, obj)) return false;
          return obj is CrossPromoButton && Equals((CrossPromoButton) obj);
        }

        public static bool operator ==(CrossPromoButton left, CrossPromoButton right) {
          return left.Equals(right);
        }

        public static bool operator !=(CrossPromoButton left, CrossPromoButton right) {
          return !left.Equals(right);
        }
      }

      /// <summary>
      /// Layout element for one promoted app. Its icon download is queued as soon as the item is
      /// constructed, not when a view is first made, and every view the layout creates for it
      /// shares the same texture future.
      /// </summary>
      class GameItem : DynamicVerticalLayout.IElementWithViewData {
        private readonly CrossPromoButton crossPromoButton;
        private readonly XPromoGridButtonStatefulSettings appStatefulSettings;
        private readonly String name;
        private readonly IRxRef<bool> newGameRx;
        private readonly Act<XPromoGridButtonStatefulSettings, Future<Texture2D>> openGameFn;
        private readonly GameObjectPool<GamePlaceBinding> pool;
        private readonly IRxVal<bool> showInstallBadge;

        public GameItem(GameObjectPool<GamePlaceBinding> pool, IRxVal<bool> showInstallBadge, 
                            TLPXPromoSharedConfig sharedConfig, 
                            XPromoGridButtonStatefulSettings appStatefulSettings, 
                            Act<XPromoGridButtonStatefulSettings, Future<Texture2D>> openGameFn) {
          this.pool = pool;
          name = appStatefulSettings.gridButtonSettings.name;
          newGameRx = appStatefulSettings.isNew;
          this.openGameFn = openGameFn;
          this.appStatefulSettings = appStatefulSettings;
          this.showInstallBadge = showInstallBadge;

          crossPromoButton = CrossPromoButton.create(sharedConfig, appStatefulSettings.gridButtonSettings);
          texture2dQueue.enqueue(crossPromoButton);
        }

        public float height { get { return PART_LAYOUT_ITEM_HEIGHT; } }

        public Percentage width { get { return PART_LAYOUT_ITEM_WIDTH; } }

        public Option<DynamicVerticalLayout.IElementWithViewData> asElementWithView => ((DynamicVerticalLayout.IElementWithViewData)this).some();

        /// <summary>
        /// Borrows a pooled binding and attaches it under parent without keeping its world
        /// position. The borrowed handle is passed into the returned view, and clicks call
        /// openGameFn with this item's settings and the icon future.
        /// </summary>
        public DynamicVerticalLayout.IElementView createItem(Transform parent) {
          var disposable = pool.BorrowDisposable();
          disposable.value.transform.SetParent(parent, false);
          var game = new GamePlaceBinding.Init( 
            disposable,
            crossPromoButton.texture, 
            name, 
            newGameRx,
            showInstallBadge,
            textureFtr => openGameFn(appStatefulSettings, textureFtr)
          );
          return game;
        }

        public void Dispose() {
          // Destroys the downloaded texture once its future completes, even when that happens
          // after disposal, so a late download is still freed.
          crossPromoButton.texture.onComplete(Object.Destroy);
        }
      }

      /// <summary>
      /// One visit to the screen. It holds at most one open popup in selectedGamePopup, and its
      /// tracker owns everything registered during construction.
      /// </summary>
      public class Init : ForwardedScreen<LORVARELMoreGamesScreen.InitBase>, GameUsableScreen {
        readonly DisposableTracker tracker = new DisposableTracker();
        Option<SelectedGamePopup.Init> selectedGamePopup;
        private readonly ControllerScrolling.Init controllerScrolling;

        public Init(LORVARELMoreGamesScreen.InitBase initBase,
                    IUsableScreen<ScreensEnum> switchFrom,
                    Option<ScreenEventMoreGamesClicked.XPromoGameData> gameToOpen) : base(initBase) {

          // Item objects are cloned from the prefab, are not reparented when returned and are
          // disabled while idle; createItem reparents them on each borrow.
          var partLayoutItemPool = GameObjectPool.a(
            GameObjectPool.Init<GamePlaceBinding>.noReparenting(
              "list item pool",
              () => initBase.backing.prefabBinding.clone(),
              beforeReturnToPool: null, beforeBorrowFromPool: null, disableWhenNotInUse: true)
            );

          initBase.backing.home.onClick.subscribe(tracker, _ => initBase.eventStream.push(ScreenEventHomeClicked.instance));

          initBase.backing._selectedGamePopup.gameObject.SetActive(false);

          tracker.track(
            controllerScrolling = new ControllerScrollingGameObject.Init(initBase.backing._controllerScrolling, 
              initBase.canvasCamera, 
              initBase.mouse, 
              Option<CustomScrollRect>.None
            )
          );

          controllerScrolling.setEnabled(true);

          var _this = this;
          // The popup's close button first tries handleBack. A back event is pushed to the screen
          // stream only when that returns false, for example after closing a popup opened with
          // BACK_TO_HOME_SCREEN.
          initBase.backing._selectedGamePopup.closeButton.subscribe(
            tracker,
            _ => {
              if (_this.handleBack()) return;
              initBase.eventStream.push(ScreenEventBackClicked.default_);
            });

          Act<ScreenEventMoreGamesClicked.XPromoGameData> openGameFn = game => _this.openGame(game.settings, game.iconF, BackButtonBehavior.BACK_TO_HOME_SCREEN);
          // With no game requested, the grid is built once the config future completes; the
          // callback is tracked, so disposal before completion cancels it. With a game requested,
          // its popup opens straight away with BACK_TO_HOME_SCREEN and no grid is built.
          gameToOpen.voidFold(
            () => {
              tracker.track(
              backing.xpromoConfig.future.onCompleteCancellable(config => {
                var gameItems = config.apps.Select(appStatefulSettings => {
                  // The install badge is true only while the subscription value is true and the
                  // app is not installed.
                  var showInstallBadge = initBase.subscribedToValsaViaKids.map(subscribed => subscribed && ! appStatefulSettings.isInstalled);
                  var item = new GameItem(partLayoutItemPool, showInstallBadge, config.shared, appStatefulSettings, (buttonSettings, ftrTexture) => openGame(buttonSettings, ftrTexture, BackButtonBehavior.CLOSE_POP_UP));
                  tracker.track(item);
                  return item;
                }).ToArray();

                tracker.track(new DynamicVerticalLayout.Init(initBase.backing.dynamicLayout, gameItems.upcast<GameItem, DynamicVerticalLayout.IElementData>(), 
                  wrapElementWithCanvasGroup: false));
              }));
              // Reads the config future's current value, so view-tracking requests go out only if
              // the config has already completed here. A config that arrives later still builds
              // the grid but sends none.
              var xpromoConfig = backing.xpromoConfig.future.value;
              foreach (var config in xpromoConfig) {
                foreach (var appStatefulSettings in config.apps) {
                  foreach (var url in appStatefulSettings.gridButtonSettings.trackingIconView) {
                    new WWW(url).forSideEffects();
                  }
                }
              }
            }, openGameFn
            );

          // Reported on every construction, whichever branch ran, with the name of the screen
          // switched from.
          backing.analytics.report(new AE_XPromo_ListingOpened(switchFrom.analyticsScreenName()));
        }

        /// <summary>
        /// Sends each click-tracking request, then shows this game's popup; the back behavior
        /// stored on the popup decides what closing it does.
        /// </summary>
        public void openGame(XPromoGridButtonStatefulSettings buttonSetting, Future<Texture2D> iconF, BackButtonBehavior backBehavior) {
          foreach (var url in buttonSetting.gridButtonSettings.trackingIconClick)
            new WWW(url).forSideEffects();
          selectedGamePopup = F.some(new SelectedGamePopup.Init(backing.backing._selectedGamePopup, buttonSetting, iconF, backBehavior, backing.analytics));
        }

        /// <summary>
        /// Returns true only when an open popup had CLOSE_POP_UP. An open BACK_TO_HOME_SCREEN popup
        /// is still disposed but gives false, and no popup also gives false. The field is cleared
        /// in every case.
        /// </summary>
        bool closeSelectedGamePopup() {
          var exists = selectedGamePopup.isSome;
          foreach (var popup in selectedGamePopup) {
            exists = popup.backBehavior == BackButtonBehavior.CLOSE_POP_UP;
            popup.Dispose();
          }
          selectedGamePopup = F.none_;
          return exists;
        }
        
        public Option<IScreenWithCoinsView> asScreenWithCoinsView { get { return F.none_; } }

        public override bool handleBack() {
          // base.handleBack runs only when closing the popup did not consume the back press.
          return closeSelectedGamePopup() || base.handleBack();
        }

        /// <summary>
        /// Disposes the open popup, then the tracker with its subscriptions, config callback, items
        /// and layout, and finally turns scrolling off.
        /// </summary>
        public void Dispose() {
          foreach (var popup in selectedGamePopup) popup.Dispose();
          selectedGamePopup = F.none_;
          tracker.Dispose();
          controllerScrolling.setEnabled( false );
        }
      }
    }
  }
}
