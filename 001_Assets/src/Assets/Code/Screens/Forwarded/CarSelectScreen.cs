/*
 * Builds and drives a car-selection screen that shows a world's playable cars as pages in a
 * carousel, with an optional unlock page appended as the last element. PageInstantiator borrows
 * pooled grid and button objects, packing itemsPerPage buttons into each grid, and hands the grids
 * to the carousel. Init wires arrows, pagination, swipes and button clicks to the carousel, and
 * keeps car sprites visible only on the active page and its neighbours. When
 * WorldCarUnlocksController reports a newly unlocked car, the screen darkens the background,
 * scrolls to the new car and scales its button in. Reactive flags lock every input until the
 * background has faded back out.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using AdvancedInspector;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Utils;
using Assets.modules.legacy_block_bar;
using Assets.modules.screen_controller;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.animations;
using com.beltelor.TLPLib.Components.ui;
using com.beltelor.TLPLib.Components.Swiping;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Pools;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using unity_setting_handles;
using DG.Tweening;

namespace Assets.Code.Screens.Forwarded {
	public class CarSelectScreen : CarSelectScreenNormal {
		private const string GROUP_DARKEN_BACKGROUND = "Darken Background";
		
		/// <summary>
		/// One item per page doubles the button scale, so itemsPerPage 1 gives (2,2,2) and any
		/// other value gives (1,1,1); both layout and the unlock scale-in tween use this size.
		/// </summary>
		private static Vector3 carButtonSize(int itemsPerPage) => Vector3.one * (itemsPerPage == 1 ? 2 : 1);

		[SerializeField, NotNull, FormerlySerializedAs("grid")] private GameObject gridPrefab;
		[SerializeField, NotNull, FormerlySerializedAs("button")] private CarButton buttonPrefab;
		[SerializeField, NotNull] private UIClickForwarder nextButton;
		[SerializeField, NotNull] private UIClickForwarder prevButton;
		[SerializeField, NotNull] private BlockBar pagination;
		[SerializeField, NotNull] private CarUnlockBinding carUnlockPrefab;
		[SerializeField, NotNull] private ParticleSystem carGreenTextParticlePrefab;
		[SerializeField, NotNull] private ParticleSystem carScaleOutParticlePrefab;

		[SerializeField, Group(GROUP_DARKEN_BACKGROUND), NotNull] private Image darkenBackground;
		[SerializeField, Group(GROUP_DARKEN_BACKGROUND)]
		private float darkenBackgroundTweenDurationS;
		[SerializeField, Group(GROUP_DARKEN_BACKGROUND)]
		private Ease darkenBackgroundEase, lightenBackgroundEase;
		[SerializeField, Group(GROUP_DARKEN_BACKGROUND), NotNull] private Canvas darkenBackgroundCanvas;
		[SerializeField, NotNull] private Canvas leftArrow;
		[SerializeField, NotNull] private Canvas rightArrow;
		
		[SerializeField, NotNull] private SwipeMonoBehaviour swipe;

		/// <summary>
		/// The config is cast to FKRsGameConfig, so any other config type throws
		/// InvalidCastException. An empty carUnlocksControllerOpt makes getOrThrow throw, so this
		/// screen cannot be built without an unlocks controller.
		/// </summary>
		public override CarSelectScreenBase.Init createScreen(WorldModel world, IGameSpecificConfig config, RewardedAds ads, LORVARELAnalytics analytics, Option<global::Code.Screens.Forwarded.CarUnlocksController> carUnlocksControllerOpt, Camera canvasCamera, IRxVal<ScreenPosition> mouse, Option<GreedyGamePromotion.Init> ggPromotion, IRxVal<bool> inAppPurchasesEnabled,
			CarMaterialFactory carMaterialFactory) => new Init(
		                                                                                                                                                                                                                                                      this, world, (FKRsGameConfig) config,
		                                                                                                                                                                                                                                                      ads, analytics,
		                                                                                                                                                                                                                                                      carUnlocksControllerOpt.getOrThrow($"{nameof(carUnlocksControllerOpt)} needs to be some for {nameof(CarSelectScreen)}. Yay shitty design!"),
		                                                                                                                                                                                                                                                      canvasCamera, mouse, ggPromotion, inAppPurchasesEnabled, carMaterialFactory
		                                                                                                                                                                                                                                                     );

		/// <summary>
		/// Lays car buttons into grid pages in insertion order, so button i always matches car i in
		/// the screen's car list. It also keeps each button's click subscription so both can be
		/// returned to their pools together.
		/// </summary>
		private class PageInstantiator {
			private readonly int itemsPerPage;
			private readonly GameObjectPool<GameObject> gridPool;
			private readonly GameObjectPool<CarButton> buttonPool;
			private readonly Transform gridParent;
			private readonly Action<int> buttonClicked;
			private readonly WorldCarUnlocksController carUnlocksData;
			private readonly CarMaterialFactory carMaterialFactory;

			private readonly List<CarouselGameObject> grids = new List<CarouselGameObject>();
			/// <summary>
			/// Each entry pairs a button with its click subscription. Init indexes this list with
			/// the same index as its cars array, so the two must be appended in the same order.
			/// </summary>
			public readonly List<Tpl<CarButton, IDisposable>> buttons = new List<Tpl<CarButton, IDisposable>>();

			private int currentIndex = 0;
			private GameObject currentGrid;

			public PageInstantiator(int itemsPerPage, GameObjectPool<GameObject> gridPool, GameObjectPool<CarButton> buttonPool, Transform gridParent,
				Action<int> buttonClicked, WorldCarUnlocksController carUnlocksData, CarMaterialFactory carMaterialFactory) {
				this.itemsPerPage = itemsPerPage;
				this.gridPool = gridPool;
				this.buttonPool = buttonPool;
				this.gridParent = gridParent;
				this.buttonClicked = buttonClicked;
				this.carUnlocksData = carUnlocksData;
				this.carMaterialFactory = carMaterialFactory;
			}

			/// <summary>
			/// Disposes each click subscription before releasing its button, so a reused pooled
			/// button cannot still fire the old index. Grids are released after their buttons, and
			/// both lists are cleared so the next addNewCar starts a fresh first page.
			/// </summary>
			public void resetState() {
				currentIndex = 0;
				foreach (var b in buttons) {
					b._2.Dispose();
					b._1.showCarSprite.value = false;
					buttonPool.release(b._1);
				}

				foreach (var g in grids) gridPool.release(g.gameObject);
				grids.Clear();
				buttons.Clear();
			}

			public CarButton addNewCar(CarsSkinModel car) {
				// A new grid is borrowed whenever the running index is a multiple of itemsPerPage;
				// with 3 per page, indexes 0, 3 and 6 each open a grid. itemsPerPage must be
				// positive, because zero makes this modulo throw DivideByZeroException.
				if (currentIndex % itemsPerPage == 0) {
					currentGrid = gridPool.borrow();
					grids.Add(currentGrid);
					currentGrid.transform.SetParent(gridParent, false);
					currentGrid.SetActive(true);
				}

				var b = buttonPool.borrow();
				b.transform.localScale = carButtonSize(itemsPerPage);
				b.transform.SetParent(currentGrid.transform, false);
				
				// Copies the index into a local, because the lambda would otherwise read
				// currentIndex after it has been incremented.
				var indexClosure = currentIndex;
				// The no-op tracker leaves the subscription's lifetime to the buttons list, which
				// resetState disposes.
				var sub = b.gameObject.uiClick().subscribe(NoOpDisposableTracker.instance, _ => buttonClicked(indexClosure));
				b.setCarWithCurrentParts(car, carMaterialFactory);
				buttons.Add(F.t((CarButton) b, (IDisposable) sub));
				currentIndex += 1;

				return b;
			}

			/// <summary>
			/// Replaces every carousel element: first the grids in order, then the unlock binding,
			/// but only while a car is currently unlockable. The unlock page is therefore always
			/// the last element, which onLeave and forceUnlock rely on through elementsCount - 1.
			/// </summary>
			public void getAllPagesForCarousel(Carousel carousel) {
				carousel.editElements(carouselObjects => {
					carouselObjects.Clear();
					var displayUnlock = carUnlocksData.currentUnlockableCar.isSome;
					var go = carUnlocksData.carUnlockBinding.backing.gameObject;
					go.SetActive(displayUnlock);
					
					carouselObjects.AddRange(grids);
					if (displayUnlock) {
						carouselObjects.Add(go);
					}
				});
			}
		}

		public new class Init : CarSelectScreenBase.Init, IScreenWithCoinsView {
			public readonly WorldCarUnlocksController carUnlocksData;
			private readonly CarSelectScreen backing;
			private readonly WorldModel world;
			private readonly FKRsGameConfig config;
			private readonly int itemsPerPage;
			private readonly PrefVal<string> lastUniqueId;
			private readonly PageInstantiator pageInstantiator;
			/// <summary>
			/// Emits once each time the lighten tween finishes, after controls are unlocked and the
			/// darkening is hidden.
			/// </summary>
			private readonly Observable<Unit> onDarkenFadeOut;
			/// <summary>
			/// While true, arrows, button clicks, swipes and the back action are all ignored.
			/// </summary>
			private readonly IRxRef<bool> turnOffControls = RxRef.a(false);
			/// <summary>
			/// Zipped with the unlock controller's animating flag, so the background stays dark
			/// while either of them is true.
			/// </summary>
			private readonly IRxRef<bool> darkenBackgroundActive = RxRef.a(false);

			private ImmutableArray<CarsSkinModel> cars;
			/// <summary>
			/// Survives onLeave so the next initPages can reopen on the last carousel element.
			/// </summary>
			private bool whenLeavingScreenWasOnCarUnlockPage;
			/// <summary>
			/// Mirror of !turnOffControls kept as a plain bool for the swipe filter.
			/// </summary>
			private bool movementEnabled = false;

			public override Option<IScreenWithCoinsView> asScreenWithCoinsView => F.some<IScreenWithCoinsView>(this);

			private BlockBar pagination => backing.pagination;
			public override GameObject gameObject => backing.gameObject;
			public IRxVal<bool> coinsViewEnabled => RxVal.cached(true);

			public Init(CarSelectScreen backing, WorldModel world, FKRsGameConfig config, RewardedAds ads, LORVARELAnalytics analytics, global::Code.Screens.Forwarded.CarUnlocksController carUnlocksController, Camera canvasCamera, IRxVal<ScreenPosition> mouse, Option<GreedyGamePromotion.Init> ggPromotion, IRxVal<bool> inAppPurchasesEnabled, CarMaterialFactory carMaterialFactory) : base(backing, canvasCamera, mouse, ScreensEnum.CarSelect) {
				this.backing = backing;
				this.world = world;
				this.config = config;

				// The darkening starts hidden and fully transparent so the first darken tween
				// fades in from zero alpha.
				backing.darkenBackground.gameObject.SetActive(false);
				backing.darkenBackground.color = backing.darkenBackground.color.withAlpha(0);

				//Setup all the fields
				itemsPerPage = config.carSelectCfg.itemsPerPage.toIntClamped();
				// The last chosen car is stored per player and keyed by the world binding's
				// prefix, so each world remembers its own choice.
				lastUniqueId = PrefVal.player.str($"lastCarSku|{world.binding.prefix}");
				var buttonPool = GameObjectPool.a(GameObjectPool.Init<CarButton>.withReparenting(
					"Car button pool", () => Instantiate(backing.buttonPrefab), null, null,
					false, backing.transform
				));
				var gridPool = GameObjectPool.a(GameObjectPool.Init<GameObject>.withReparenting(
					"Grid pool", () => Instantiate(backing.gridPrefab), null, null,
					false, backing.transform
				));
				// The car chosen to unlock is stored per world name as an optional string.
				var carUnlockPref = PrefVal.player.custom(
					$"carToUnlockForWorld|{world.name}", Option<string>.None, SerializedRW.opt(SerializedRW.str)
				);

				// The unlock binding is parented under the carousel so that getAllPagesForCarousel
				// can add it as a carousel element.
				var carUnlockBinding = Instantiate(backing.carUnlockPrefab, carousel.transform, worldPositionStays: false);
				// Passes unlockedNewCar as the callback that adds a freshly unlocked car to this
				// screen.
				carUnlocksData = new WorldCarUnlocksController(
					world.carsSkinModelsWithoutDefaultCars.ToImmutableArray(),
					carUnlockPref, 
					carUnlockBinding, 
					ads, this.analyticsScreenName(), unlockedNewCar, analytics,
					carUnlocksController, 
					ggPromotion.flatMap(promo => {
						// Promo data exists only when a promotion is present and carries car data;
						// otherwise the option stays empty.
						var a = promo.promoCarDataOpt;
						return a.map(data => new GreedyGameCarSelectData(data, backing.transform));
					}),
					inAppPurchasesEnabled, carMaterialFactory);
				// Ties the controller's disposal to this screen's tracker.
				track(carUnlocksData);
				
				pageInstantiator = new PageInstantiator(
					itemsPerPage, gridPool, buttonPool, carousel.transform, buttonClicked, carUnlocksData, carMaterialFactory
				);

				//Set up all the observers
				backing.prevButton.onClick.subscribe(tracker, _ => {
					// Arrows move the carousel only while controls are not locked.
					if (!turnOffControls.value) carousel.prevPage();
				});
				backing.nextButton.onClick.subscribe(tracker, _ => {
					if (!turnOffControls.value) carousel.nextPage();
				});
				// Pagination numbers are 1-based and carousel pages are 0-based, so page number 3
				// maps to page index 2.
				backing.pagination.click.subscribe(tracker, number => carousel.setPageAnimated(number - 1));
				carousel.page.subscribe(tracker, index => {
					// Converts back to 1-based for the bar; leaving page index 0 lights the first
					// block.
					backing.pagination.activeActions = index + 1;
					onPageChange(index);
				});
				turnOffControls.subscribe(tracker, animating => movementEnabled = !animating);
				
				//set background darken observers
				var darkenFadeOut = new Subject<Unit>();
				onDarkenFadeOut = darkenFadeOut;
				// F.or2 makes the background active when either the explicit flag or the unlock
				// animation is on.
				darkenBackgroundActive.zip(carUnlocksData.isUnlockAnimating, F.or2)
					.subscribe(tracker, active => {
						// Darkening locks controls immediately and fades to 70% black. It also
						// drops the arrows' sorting order to 0.
						if (active) {
							backing.darkenBackground.gameObject.SetActive(true);
							turnOffControls.value = true;
							tracker.track(backing.darkenBackground
								.DOColor(Color.black.withAlpha(0.7f), backing.darkenBackgroundTweenDurationS)
								.SetEase(backing.darkenBackgroundEase).toDisposable());
							backing.leftArrow.sortingOrder = backing.rightArrow.sortingOrder = 0;
						}
						else if (backing.darkenBackground.gameObject.activeInHierarchy) {
							tracker.track(backing.darkenBackground
								.DOColor(Color.black.withAlpha(0), backing.darkenBackgroundTweenDurationS)
								.SetEase(backing.lightenBackgroundEase)
								.OnComplete(() => {
									// Controls unlock, and the arrows return to sorting order 2,
									// only after the fade completes; listeners on onDarkenFadeOut
									// are then notified.
									turnOffControls.value = false;
									backing.darkenBackground.gameObject.SetActive(false);
									backing.leftArrow.sortingOrder = backing.rightArrow.sortingOrder = 2;
									darkenFadeOut.push(F.unit);
								}).toDisposable());
						}
					});
				// The darken canvas starts at the back sorting order.
				darkenBackgroundCanvasChangeSortingOrder(setToFront: false);
				
				//Hide pagination if there's only one page
				if (pagination) {
					pageCount.subscribe(tracker, count => {
						// Page counts include the unlock page. With fewer than 2 pages the arrows
						// are disabled, and the bar is hidden with fewer than 2 or more than 10
						// pages.
						if (count < 2) {
							backing.leftArrow.enabled = false;
							backing.rightArrow.enabled = false;
						}
						pagination.maxActions = (uint) count;
						if (count > 10 || count < 2) {
							pagination.gameObject.SetActive(false);
						}
					});
				}
				
				//Swipe subscription
				backing.swipe.swipe
					.filter(_ => movementEnabled)
					.subscribe(tracker, carousel.handleCarouselSwipe);
			}

			private void darkenBackgroundCanvasChangeSortingOrder(bool setToFront) {
				// Order 200 brings the darkening in front during an unlock; order 1 keeps it
				// behind the normal content.
				backing.darkenBackgroundCanvas.sortingOrder = setToFront ? 200 : 1;
			}

			private void onPageChange(int page) {
				refreshVisibleCars(page);
			}

			/// <summary>
			/// Appends the car and its button at the end of both lists, keeping their indexes
			/// aligned. The button is raised to the foreground and the carousel is rebuilt. Once
			/// the carousel stops on the new car's page, the button scales in from zero. Sorting
			/// values are restored after the background fades out.
			/// </summary>
			private void unlockedNewCar(CarsSkinModel newCar) {
				cars = cars.Add(newCar);
				CarButton button = pageInstantiator.addNewCar(newCar);
				
				button.layerOffsetRef.value = new CarSpritesDisplay.LayerOffset(SortingLayers.Foreground, 300);
				ParticleSystem fadeOutParticles = Instantiate(backing.carScaleOutParticlePrefab, button.transform, false);
				
				button.buttonCanvas.overrideSorting = true;
				// The prior canvas layers and orders are captured here so the onDarkenFadeOut
				// handler can restore them exactly.
				var greenTextSortingOrderPrev = button.greenTextCanvas.sortingOrder;
				var buttonSortingOrderPrev = button.buttonCanvas.sortingOrder;
				var greenTextSortingLayerPrev = button.greenTextCanvas.sortingLayerID;
				var buttonSortingLayerPrev = button.buttonCanvas.sortingLayerID;
				button.buttonCanvas.sortingLayerID = (int) SortingLayers.Foreground;
				button.greenTextCanvas.sortingLayerID = (int) SortingLayers.Foreground;
				button.greenTextCanvas.sortingOrder = 400;
				button.buttonCanvas.sortingOrder = 202;
				
				button.showCarSprite.value = true;

				// Rebuilding may add a new grid page; the returned count includes the unlock page
				// when it is shown.
				var carsPages = commitCarouselPages();
				darkenBackgroundActive.value = true;
				
				//Animate car
				var animation = button.gameObject.GetComponentSafe<SinusoidScale>();
				foreach (var scaler in animation) scaler.enabled = false;
				
				var buttonTransform = button.gameObject.transform;
				buttonTransform.localScale = Vector3.zero;
				// The tween is created paused and only started once the carousel has reached the
				// car's page.
				var tween = buttonTransform.DOScale(carButtonSize(itemsPerPage), 1)
					.OnComplete(() => {
						foreach (var scaler in animation) scaler.enabled = true;
						// Clearing the flag starts the fade-out unless the unlock animation is
						// still running.
						darkenBackgroundActive.value = false;

						// spawning the green explode on the button - we can't directly spawn it in
						// the particle down below because we're losing info about the position of the car
						// button after we trigger the fade out animation
						var greenTextExplode = Instantiate(backing.carGreenTextParticlePrefab,
							button.greenTextBackground.transform, worldPositionStays: false);
						greenTextExplode.transform.localPosition = Vector3.zero;
						// The particle object is destroyed 5 seconds after its main duration ends.
						Destroy(greenTextExplode.gameObject, greenTextExplode.main.duration + 5);

						// One-shot: after the fade-out completes, the darken canvas goes back
						// behind. The button's layer offset and canvas sorting are then restored
						// and the scale-out particles destroyed.
						onDarkenFadeOut.subscribeForOneEvent(tracker, _ => {
							darkenBackgroundCanvasChangeSortingOrder(setToFront: false);
							button.layerOffsetRef.value = new CarSpritesDisplay.LayerOffset(SortingLayers.Car, 0);
							button.buttonCanvas.sortingLayerID = buttonSortingLayerPrev;
							button.greenTextCanvas.sortingLayerID = greenTextSortingLayerPrev;
							button.buttonCanvas.sortingOrder = buttonSortingOrderPrev;
							button.greenTextCanvas.sortingOrder = greenTextSortingOrderPrev;

							button.buttonCanvas.overrideSorting = false;
							Destroy(fadeOutParticles.gameObject);
						});
					})
					.Pause();
				
				// Jumps to the last element, then animates to the new car's page. With 3 per page,
				// a new car at index 6 lands on page 2; with an unlock page and 4 elements, the
				// jump goes to 3 and the animation to 2.
				carousel.setPageInstantly(carsPages - 1);
				var page = indexToPage(carUniqueIdToIndex(newCar.binding.uniqueIdentifier).getOrElse(carsPages));
				carousel.setPageAnimated(page);
				darkenBackgroundCanvasChangeSortingOrder(setToFront: true);
				turnOffControls.value = true;
				
				// When the carousel is still moving, the tween and particles wait for its next
				// movementComplete event.
				if (carousel.isMoving) {
					carousel.movementComplete.subscribeForOneEvent(tracker, _ => {
						tween.Play();
						fadeOutParticles.Play();
					});
				} else {
					tween.Play();
					fadeOutParticles.Play();
				}
			}

			private void track(IDisposable sub) => tracker.track(sub);

			/// <summary>
			/// Only the active page and its two neighbours show car sprites, and only the active
			/// page gets high priority. Neighbours wrap around pageCount, so with 4 pages and page
			/// 0 active, pages 1 and 3 are the neighbours.
			/// </summary>
			private void refreshVisibleCars(int activePage) {
				var nextPage = (activePage + 1).modPositive(pageCount.value);
				var prevPage = (activePage - 1).modPositive(pageCount.value);

				for (var i = 0; i < pageInstantiator.buttons.Count; i++) {
					var p = indexToPage(i);
					var showCarSprite = p == activePage || p == nextPage || p == prevPage;
					pageInstantiator.buttons[i]._1.highPriority.value = p == activePage;
					pageInstantiator.buttons[i]._1.showCarSprite.value = showCarSprite;
				}
			}
			
			public override void onEnter() {
				base.onEnter();
				// The unlock page's car sprite is shown here and hidden again in onLeave.
				carUnlocksData.carUnlockBinding.nextUnlockableCar.showCarSprite.value = true;
				initPages();
			}

			public override void onLeave() {
				// Releases all buttons and grids to their pools, so every visit to the screen
				// rebuilds them in initPages.
				pageInstantiator.resetState();
				foreach (var pageInstantiatorButton in pageInstantiator.buttons) {
					pageInstantiatorButton._1.showCarSprite.value = false;
				}

				// Records whether the carousel sits on its last element, which is the unlock page
				// when one is shown.
				whenLeavingScreenWasOnCarUnlockPage =
					carousel.page.value == carousel.elementsCount - 1;
				carUnlocksData.carUnlockBinding.nextUnlockableCar.showCarSprite.value = false;

				base.onLeave();
			}

			/// <summary>
			/// Rebuilds all pages and chooses a start page. The saved car's page comes first.
			/// Without a saved car, the last car is chosen when an unlock exists and the first car
			/// otherwise. Leaving from the last element overrides this.
			/// </summary>
			private void initPages() {
				pageInstantiator.resetState();
				cars = getPlayableCarList(lastUniqueId.value);

				carousel.SpaceBetweenSelectedAndAdjacentPages = config.carSelectCfg.spaceBetweenSelectedAndAdjacentPages;
				carousel.SpaceBetweenOtherPages = config.carSelectCfg.spaceBetweenOtherPages;
				carousel.SelectedPageItemsScale = config.carSelectCfg.selectedPageItemsScale;
				carousel.OtherPagesItemsScale = config.carSelectCfg.otherPagesItemsScale;
				carousel.AdjacentToSelectedPageItemsScale = config.carSelectCfg.adjacentToSelectedPageItemsScale;
				carousel.disableDistantElements = F.some(1300f);
				carousel.wrapCarouselAround = config.carSelectCfg.wrapCarouselAround;

				// Resolved against the freshly built cars list, which may have moved the saved
				// car.
				var activeIndex = carUniqueIdToIndex(lastUniqueId.value);
				var index = activeIndex.getOrElse(carUnlocksData.currentUnlockableCar.isSome ? cars.Length - 1 : 0);
				var activePage = indexToPage(index);
				foreach (var car in cars) pageInstantiator.addNewCar(car);
				var carsPages = commitCarouselPages();

				// Setting the page to carsPages is clamped to carsPages - 1 on the next line,
				// selecting the last element.
				if (whenLeavingScreenWasOnCarUnlockPage) activePage = carsPages;
				activePage = Mathf.Clamp(activePage, 0, carsPages - 1);

				carousel.setPageInstantly(activePage);
				onPageChange(carousel.page.value);
				
				if (carUnlocksData.shouldForceUnlock())
					forceUnlock(carUnlocksData);

			}
			
			/// <summary>
			/// Must run after buttons are added, because pageCount and the returned count come from
			/// the carousel's element count after forceUpdate.
			/// </summary>
			private int commitCarouselPages() {
				pageInstantiator.getAllPagesForCarousel(carousel);
			
				carousel.forceUpdate();
				pageCount.value = carousel.elementsCount;
				return carousel.elementsCount;
			}

			/// <summary>
			/// While controls are locked, this returns true without calling the base handler.
			/// </summary>
			public override bool handleBack() => turnOffControls.value || base.handleBack();

			/// <summary>
			/// Darkens the background, points finger animations at the last carousel element and
			/// scrolls there. The finger animations are switched off on the first unlock click.
			/// </summary>
			private void forceUnlock(WorldCarUnlocksController worldCarUnlocksData) {
				darkenBackgroundActive.value = true;
				
				worldCarUnlocksData.carUnlockBinding.setActiveFingerAnimations(true);
				backing.darkenBackground.color = Color.black.withAlpha(0);
				carousel.setPageAnimated(carousel.elementsCount - 1);
				worldCarUnlocksData.carUnlockBinding.unlockClicked
					.subscribeForOneEvent(tracker, _ => {
						worldCarUnlocksData.carUnlockBinding.setActiveFingerAnimations(false);
					});
			}

			/// <summary>
			/// A car is playable if it is unlocked or its index is below the world's
			/// unlockedCarCount. When the last-used car is found on a page other than the last, the
			/// array is rearranged with removeAt before being wrapped.
			/// </summary>
			private ImmutableArray<CarsSkinModel> getPlayableCarList(string lastUsedCarUniqueId) {
				var playableCars = world.carsSkinModels.a
					.Where((model, idx) => model.isUnlocked.value || idx < world.binding.unlockedCarCount)
					.ToArray();

				var idxOpt = playableCars.indexWhere(car => car.binding.uniqueIdentifier == lastUsedCarUniqueId);

				var carsOption = idxOpt.fold(
					ImmutableArrayUnsafe.createByMove(playableCars),
					idx => {
						var lastPage = indexToPage(playableCars.Length - 1);
						var thisCarsPage = indexToPage(idx);

						if (thisCarsPage != lastPage) {
							var car = playableCars[idx];
							playableCars.removeAt(idx, car);
						}
						
						return ImmutableArrayUnsafe.createByMove(playableCars);
					}
				);
				return carsOption;
			}

			/// <summary>
			/// Reads the cars field, so it only gives current results after initPages or
			/// unlockedNewCar has set that list.
			/// </summary>
			private Option<int> carUniqueIdToIndex(string uniqueId) => cars.indexWhere(a => a.binding.uniqueIdentifier == uniqueId);

			/// <summary>
			/// Integer division: with 4 per page, index 9 is on page 2.
			/// </summary>
			private int indexToPage(int index) => index / itemsPerPage;
			

			/// <summary>
			/// A click on a car from another page only scrolls there, while a click on the current
			/// page selects the car. Clicks are ignored while controls are locked.
			/// </summary>
			private void buttonClicked(int index) {
				if (turnOffControls.value) return;
				var page = indexToPage(index);
				if (page != carousel.page.value)
					carousel.setPageAnimated(page);
				else
					carSelected(cars[index], pageInstantiator.buttons[index]._1);
			}

			/// <summary>
			/// Saving the car's id makes the next initPages start on its page; the selection is
			/// then pushed to _carClick.
			/// </summary>
			private void carSelected(CarsSkinModel car, CarButton button) {
				button.uiDownScale.pointerUp();
				saveLastCar(car);
				_carClick.push(car);
			}

			private void saveLastCar(CarsSkinModel model) => lastUniqueId.value = model.binding.uniqueIdentifier;
		}
		
		/// <summary>
		/// Pairs promo car data with the transform under which the promo overlay is placed.
		/// </summary>
		public struct GreedyGameCarSelectData : IEquatable<GreedyGameCarSelectData> {
			public readonly GreedyGamePromotion.PromoCarData promoCarData;
			public readonly Transform promoOverlayParent;

			public GreedyGameCarSelectData(GreedyGamePromotion.PromoCarData promoCarData, Transform promoOverlayParent) {
				this.promoCarData = promoCarData;
				this.promoOverlayParent = promoOverlayParent;
			}

			public override string ToString() => $"GreedyGameCarSelectData(promoCarData: {promoCarData}, promoOverlayParent: {promoOverlayParent})";

			/// <summary>
			/// Combines both field hashes with the factor 397; a null parent contributes 0.
			/// </summary>
			public override int GetHashCode() {
				unchecked {
					var hashCode = 0;
					hashCode = (hashCode * 397) ^ promoCarData.GetHashCode();
					hashCode = (hashCode * 397) ^ (promoOverlayParent == null ? 0 : promoOverlayParent.GetHashCode());
					return hashCode;
				}
			}

			public bool Equals(GreedyGameCarSelectData other) {
				return promoCarData.Equals(other.promoCarData) && promoOverlayParent.Equals(other.promoOverlayParent);
			}

			public override bool Equals(object obj) {
				if (ReferenceEquals(null, obj)) return false;
				// Any boxed value of another type, or null, compares unequal.
				return obj is GreedyGameCarSelectData && Equals((GreedyGameCarSelectData) obj);
			}

			public static bool operator ==(GreedyGameCarSelectData left, GreedyGameCarSelectData right) {
				return left.Equals(right);
			}

			public static bool operator !=(GreedyGameCarSelectData left, GreedyGameCarSelectData right) {
				return !left.Equals(right);
			}
		}
	}
}
