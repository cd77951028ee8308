/*
 * Runs a memory card mini-game in which each car is shown on the two cards of one pair. The scene
 * binding holds the pairs, quit and replay buttons, and event hooks, and Init turns it into a
 * playable screen. Construction shuffles card positions, gives each pair a randomly chosen car,
 * spawns that car into both cards and subscribes their clicks. A click opens a card in state A.
 * The first open card is remembered, and the second either completes the pair or sends both cards
 * back once their open animations finish. Replay reloads the scene and pushes a fresh Init built
 * on the new binding.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Utils;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using com.beltelor.TLPLib.validations;
using com.beltelor.TLPLib;
using com.beltelor.TLPLib.Extensions;
using UnityEngine.SceneManagement;
using AdvancedInspector;
using Assets.Code.Screens.enums;
using Assets.modules.code_events.Events;
using Assets.modules.screen_controller;
using DefaultScreen = Assets.Code.Screens.DefaultScreen;

namespace Assets.Code.MiniGames {
public sealed class MemoryScreenBinding : ScreenBehaviour {
    /// <summary>
    /// Card pairs of the board; create checks their count against the cars before any Init is
    /// built.
    /// </summary>
    [SerializeField] [NotNull] [NonEmpty] private MemoryCardPair[] _parts;
    [SerializeField] [NotNull] private UIClickForwarder replayButton;
    [SerializeField] [NotNull] private UIClickForwarder quitButton;

    /// <summary>
    /// Invoked on every card that opens, before the match check runs.
    /// </summary>
    [SerializeField, NotNull, CreateDerived] 
    CodeEvent[] onAnyCardOpened = CodeEvent.empty;
    
    [SerializeField, NotNull, CreateDerived]
    CodeEvent[] onAnyCardMatched = CodeEvent.empty;

    [SerializeField, NotNull, CreateDerived]
    CodeEvent[] onAnyCardMismatched = CodeEvent.empty;

    [SerializeField, NotNull, CreateDerived,
     Help(HelpType.Info, "Emitted when all the memory cards are filled correctly.")]
    CodeEvent[] allMatchedCorrectly = CodeEvent.empty;

    /// <summary>
    /// Screen state for one play-through; built through create, which validates before calling the
    /// private constructor.
    /// </summary>
    public class Init : DefaultScreen, GameUsableScreen {
        readonly MemoryScreenBinding backing;
        /// <summary>
        /// Pairs not yet matched; onFlipSuccess removes entries, and an empty list means the game
        /// is won.
        /// </summary>
        readonly List<MemoryCardPairWithCar> unflippedCardPairs;
        /// <summary>
        /// First card opened in the current attempt, or None while waiting for a first card.
        /// </summary>
        Option<ClickedMemoryCard> cardInMemory = Option<ClickedMemoryCard>.None;

        /// <summary>
        /// Gathers the positions of both cards of every pair, orders them by random keys and hands
        /// them back two per pair. With 3 pairs, 6 positions are permuted and pair 1 takes
        /// vectors[2] and vectors[3]. The generator is copied into r because a lambda cannot
        /// capture a ref parameter.
        /// </summary>
        static void shuffleCards(NonEmpty<ImmutableList<MemoryCardPair>> pairs, ref Rng rng) {
            var r = rng;
            var vectors =
                pairs.a.SelectMany(_ => new[] {
                    _.firstPart.toggleable.transform.position, _.secondPart.toggleable.transform.position
                }).OrderBySafe(v => r.nextInt(ref r)).ToArray();

            for (int i = 0; i < pairs.a.Count; i++) {
                var pair = pairs.a[i];
                pair.firstPart.toggleable.transform.position = vectors[i * 2];
                pair.secondPart.toggleable.transform.position = vectors[i * 2 + 1];
            }
            // Writes the advanced generator back so the caller's next draws differ from the ones
            // used here.
            rng = r;
        }

        public override Option<IScreenAssociatedScene> associatedScene { get; }

        #region Dispose stuff

        public void Dispose() { }

        #endregion

        public override bool useBackground => false;
        public Option<IScreenWithCoinsView> asScreenWithCoinsView => Option<IScreenWithCoinsView>.None;

        Init(
            NonEmpty<ImmutableList<CarBinding>> cars, MemoryScreenBinding backing,
            IObserver<ScreenEvent> eventStream, RuntimeSceneRefWithComponent<MemoryScreenBinding> sceneRef, 
            LoadingCoverBinding.Init loading,
            CarMaterialFactory carMaterialFactory
        ) : base(ScreensEnum.MiniGameMemory, null) {
            this.backing = backing;
            associatedScene = F.some<IScreenAssociatedScene>(new ScreenAssociatedScene(sceneRef));

            backing.quitButton.onClick.subscribe(backing.gameObject, _ => eventStream.push(ScreenEventBackClicked.default_));

            // Replay covers the screen, leaves the current screen, reloads the scene, and only
            // after loading pushes a new Init with the same cars before lifting the cover.
            backing.replayButton.onClick.subscribe(backing.gameObject, _ => {
                loading.startedLoading(false);
                eventStream.push(ScreenEventBackClicked.default_);
                sceneRef.load(LoadSceneMode.Single).onComplete(binding => {
                    eventStream.push(new ScreenEventChangeToScreen(new Init(
                        cars, binding, eventStream, sceneRef, loading, carMaterialFactory
                    )));

                    loading.finishedLoading();
                });
            });

            gameObject = backing.gameObject;
            // One generator drives both the position shuffle and the car order below.
            var rng = Rng.now;
            var parts = backing._parts.ToImmutableList().toNonEmpty().get;
            shuffleCards(parts, ref rng);
            // Cars in random order are zipped with the pairs, so each pair receives one car's
            // sprites.
            unflippedCardPairs = cars.a.OrderBySafe(_ => rng.nextInt(ref rng))
                .zip(parts.a)
                .Select(_ => new MemoryCardPairWithCar(_._2, _._1.sprites))
                .ToList();

            foreach (var c in unflippedCardPairs) c.instantiate(carMaterialFactory);

            foreach (var c in unflippedCardPairs) {
                subscribeClick(c.memoryCardPair.firstPart, c);
                subscribeClick(c.memoryCardPair.secondPart, c);
            }
        }

        /// <summary>
        /// If validate yields an error it becomes Left; otherwise toLeft constructs the screen as
        /// Right.
        /// </summary>
        public static Either<ErrorMsg, Init> create(
            NonEmpty<ImmutableList<CarBinding>> cars, 
            MemoryScreenBinding backing, 
            IObserver<ScreenEvent> eventStream, 
            RuntimeSceneRefWithComponent<MemoryScreenBinding> sceneRef,
            LoadingCoverBinding.Init loading, 
            CarMaterialFactory carMaterialFactory
        ) => MiniGamesScreen
            .validate(MiniGamesScreen.MiniGameType.Memory, cars, backing._parts.Length)
            .toLeft(() => new Init(cars, backing, eventStream, sceneRef, loading, carMaterialFactory));

        void subscribeClick(MemoryCard card, MemoryCardPairWithCar clickedCardPair) {
            var toggleable = card.toggleable;
            toggleable.click.subscribe(backing.gameObject, _ => {
                // Only cards still in state A react, so clicks on open or matched cards are
                // ignored.
                if (toggleable.state != TwoStateToggleable.State.A) return;
                toggleable.playForward();

                backing.onAnyCardOpened.invoke();

                var clickedNow = new ClickedMemoryCard(card, clickedCardPair.carPrefab);
                // A remembered card means this is the second card of the attempt.
                if (cardInMemory.isSome) {
                    var inMemory = cardInMemory.__unsafeGetValue;
                    if (clickedNow.matches(inMemory)) onFlipSuccess(clickedCardPair);
                    else onFlipFailure(card, inMemory);
                }
                else {
                    cardInMemory = clickedNow.some();
                }
            });
        }

        /// <summary>
        /// Matched cards stay open; Remove finds the entry through the struct's field-wise
        /// equality. When the last pair goes, the list is empty and allMatchedCorrectly fires.
        /// </summary>
        void onFlipSuccess(MemoryCardPairWithCar flippedCardPair) {
            unflippedCardPairs.Remove(flippedCardPair);
            backing.onAnyCardMatched.invoke();
            flippedCardPair.memoryCardPair.firstPart.onMatch();
            flippedCardPair.memoryCardPair.secondPart.onMatch();
            if (unflippedCardPairs.isEmpty()) backing.allMatchedCorrectly.invoke();

            cardInMemory = Option<ClickedMemoryCard>.None;
        }

        /// <summary>
        /// The parameter hides the field of the same name, which is why the reset below goes
        /// through this.
        /// </summary>
        void onFlipFailure(MemoryCard flippedCard, ClickedMemoryCard cardInMemory) {
            backing.onAnyCardMismatched.invoke();
            flippedCard.onMismatch();
            cardInMemory.card.onMismatch();
            // Waits for the first card, then the second, to reach state B before rolling both
            // back, so neither closes mid-animation.
            onToggleableEndState(flippedCard.toggleable).flatMap(_ =>
                       onToggleableEndState(cardInMemory.card.toggleable)
                ).onComplete(_ => {
                    flippedCard.toggleable.rollBack();
                    cardInMemory.card.toggleable.rollBack();
                });
            // Memory is cleared at once, so a new attempt can begin while the mismatched cards are
            // still turning.
            this.cardInMemory = this.cardInMemory.none;
        }

        public override GameObject gameObject { get; }

        /// <summary>
        /// Completes immediately when the toggleable is already in state B, otherwise when its
        /// current transition finishes.
        /// </summary>
        static Future<Unit> onToggleableEndState(
            [NotNull] TwoStateToggleable toggleable
        ) =>
            toggleable.state == TwoStateToggleable.State.B
                ? Future.successful(F.unit)
                : toggleable.current.toFuture();
    }

    /// <summary>
    /// A clicked card together with the car sprites that identify its pair.
    /// </summary>
    struct ClickedMemoryCard {
        public readonly MemoryCard card;
        readonly CarSprites car;

        public ClickedMemoryCard(MemoryCard card, CarSprites car) {
            this.card = card;
            this.car = car;
        }

        /// <summary>
        /// A match needs the same car on two different toggleables.
        /// </summary>
        public bool matches(ClickedMemoryCard other) =>
            car == other.car && card.toggleable != other.card.toggleable;
    }

    /// <summary>
    /// A card pair together with the car prefab shown on both of its cards.
    /// </summary>
    private struct MemoryCardPairWithCar {
        public readonly MemoryCardPair memoryCardPair;
        public readonly CarSprites carPrefab;
        public MemoryCardPairWithCar(MemoryCardPair memoryCardPair, CarSprites carPrefab) {
            this.memoryCardPair = memoryCardPair;
            this.carPrefab = carPrefab;
        }

        public void instantiate(CarMaterialFactory carMaterialFactory) {
            instantiateAt(memoryCardPair.firstPart.spawnCarInto, carMaterialFactory);
            instantiateAt(memoryCardPair.secondPart.spawnCarInto, carMaterialFactory);
        }

        /// <summary>
        /// Instantiates the prefab as a child of t without keeping world position, applies the icon
        /// offset and scale, then spawns its default parts with no layer override.
        /// </summary>
        void instantiateAt(Transform t, CarMaterialFactory carMaterialFactory) {
            var obj = UnityEngine.Object.Instantiate(carPrefab, t, false);
            obj.applyIconOffsetAndScale();
            obj.spawnCarParts(new CarSprites.LoaderArgs(
                obj.defaultCarParts(), F.none<UnityLayer>(), carMaterialFactory   
            ));
        }
    }
}
}
