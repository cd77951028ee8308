/*
 * Init runs a screen with two views, the puzzle selection and the solve view, and only one is
 * active at a time. The constructor starts on the selection view. It fills each button's preview
 * from its puzzle's texture and hands each button to setupButtonFn, passing true for every index
 * except the stored free one. A click hides the selection and creates a PuzzleSolveBinding.Init,
 * which is kept in solving. showSelection disposes that binding and swaps the views back. A back
 * click goes to handleBack first, so eventStream only gets the back event when no puzzle is open.
 */
using System;
using Assets.Code.MiniGames;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.modules.puzzle;
using Assets.modules.screen_controller;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using DefaultScreen = Assets.Code.Screens.DefaultScreen;

namespace Assets.Code.Screens.puzzle {
  /// <summary>
  /// The jigsaw puzzles to choose from, a button each with its picture; one (chosen at random, once) is free, the
  /// others may ask for a video. A chosen puzzle is solved on the same screen; back returns to the choice.
  /// </summary>
  public class PuzzleSelectionScreenBinding : ScreenBehaviour {
    [Serializable]
    public class PuzzleButton {
      [SerializeField, NotNull] MiniGameSelectButton _button;
      [SerializeField, NotNull] RawImage _preview;
      [SerializeField, NotNull] PuzzleBox _puzzle;

      public MiniGameSelectButton button => _button;
      public RawImage preview => _preview;
      public PuzzleBox puzzle => _puzzle;
    }

    /// <summary>
    /// This must hold at least one button, because the free index is drawn from its index range.
    /// </summary>
    [SerializeField, NotNull, NonEmpty] PuzzleButton[] _puzzles = new PuzzleButton[0];
    [SerializeField, NotNull] GameObject _selection;
    [SerializeField, NotNull] PuzzleSolveBinding _solve;
    [SerializeField, NotNull] UIClickForwarder _back;

    public class Init : DefaultScreen, GameUsableScreen {
      readonly PuzzleSelectionScreenBinding backing;
      readonly DisposableTracker tracker = new DisposableTracker();
      /// <summary>
      /// This is None while the selection is shown. Otherwise it holds the open puzzle's solve
      /// binding, which is disposed when the selection comes back.
      /// </summary>
      Option<PuzzleSolveBinding.Init> solving = Option<PuzzleSolveBinding.Init>.None;

      public override Option<IScreenAssociatedScene> associatedScene { get; }
      public override bool useBackground => false;
      public override GameObject gameObject => backing.gameObject;
      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;

      public Init(
        PuzzleSelectionScreenBinding backing, com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream,
        RuntimeSceneRef sceneRef, LoadingCoverBinding.Init loading,
        MiniGamesScreen.Init.SetupMiniGameLockableButtonFn setupButtonFn
      ) : base(ScreensEnum.MiniGamePuzzle) {
        this.backing = backing;
        associatedScene = F.some<IScreenAssociatedScene>(new ScreenAssociatedScene(sceneRef));
        // solving is still None here, so this call only sets the views to show the selection.
        showSelection();

        var rng = Rng.now;
        // The random index is only the default: a value already stored under this key is used
        // instead. With 4 buttons, for example, the default lies between 0 and 3.
        var freePuzzleIndex = PrefVal.player.integer(
          "mini-games-unlocked-puzzle-index", rng.nextIntInRange(backing._puzzles.indexRange(), ref rng)
        );
        for (var i = 0; i < backing._puzzles.Length; i++) {
          var puzzle = backing._puzzles[i];
          puzzle.preview.texture = puzzle.puzzle.texture;
          setupButtonFn(puzzle.button, freePuzzleIndex.value != i, this.analyticsScreenName(), () => {
            // A click does nothing while a puzzle is open or the loading cover is active, so a
            // double tap cannot create two solve bindings.
            if (solving.isNone && !loading.isActive.value) solve(puzzle.puzzle);
          });
        }

        backing._back.onClick.subscribe(tracker, _ => {
          if (!handleBack()) eventStream.push(ScreenEventBackClicked.default_);
        });
      }

      void solve(PuzzleBox puzzle) {
        backing._selection.SetActive(false);
        backing._solve.gameObject.SetActive(true);
        solving = F.some(new PuzzleSolveBinding.Init(backing._solve, puzzle, F.none_));
      }

      void showSelection() {
        // The open solve binding, if there is one, is disposed before it is dropped.
        foreach (var s in solving) s.Dispose();
        solving = solving.none;
        backing._solve.gameObject.SetActive(false);
        backing._selection.SetActive(true);
      }

      /// <summary>Back from a puzzle returns to the choice of puzzles.</summary>
      public override bool handleBack() {
        if (solving.isNone) return base.handleBack();
        showSelection();
        return true;
      }

      public void Dispose() {
        // An open puzzle is disposed here as well, because tracker does not hold it.
        foreach (var s in solving) s.Dispose();
        tracker.Dispose();
      }
    }
  }
}
