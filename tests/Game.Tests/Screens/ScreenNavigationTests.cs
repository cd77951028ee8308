/*
 * Runs the game's screen types through a ScreenController that starts on an InitialScreen. Each
 * test checks which screen is active, which game objects are active, how often each screen was
 * disposed, which screen views analytics recorded and how many error lines were logged. Screens
 * come from the nested Screen class, whose two flags decide whether it stays in history when
 * another screen is pushed and whether it takes a back press itself. The controller reads the
 * dialogOpen and loading fields through closures, so tests change them between key presses. The
 * scene test moves a board object into a loaded scene and follows it as its screen moves through
 * the history.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using Controller = Assets.modules.screen_controller.ScreenController<
  Assets.Code.Screens.GameUsableScreen, Assets.Code.Screens.Events.ScreenEvent, Assets.Code.Screens.enums.ScreensEnum>;
using DefaultScreen = Assets.Code.Screens.DefaultScreen;
using E = Assets.Code.Screens.enums.ScreensEnum;

namespace Game.Tests.Screens {
  /// <summary>Job 3: the game's screens through the framework's ScreenController and HistoryStack.</summary>
  public class ScreenNavigationTests : EngineTest {
    /// <summary>A game screen as the game writes them: a DefaultScreen over its own object.</summary>
    sealed class Screen : DefaultScreen, GameUsableScreen {
      public override GameObject gameObject { get; }
      public override Option<IScreenAssociatedScene> associatedScene { get; }
      /// <summary>
      /// handlesBack true makes handleBack take a back press so the screen stays active.
      /// recordsNext false makes recordInHistory answer false for any new screen, so the screen is
      /// dropped once the next one is pushed.
      /// </summary>
      public bool handlesBack, recordsNext = true;
      /// <summary>
      /// Counts Dispose calls, so tests can check that a screen was disposed exactly once or not at
      /// all.
      /// </summary>
      public int disposed;

      public Screen(E type, Option<IScreenAssociatedScene> scene = default) : base(type) {
        gameObject = new GameObject(type.ToString());
        // Keeps the screen's object alive through a LoadSceneMode.Single load, which the last test
        // needs for miniGames to stay usable.
        Object.DontDestroyOnLoad(gameObject);
        associatedScene = scene;
      }

      public override bool recordInHistory(IScreen<E> newScreen) => recordsNext;
      public override bool handleBack() => handlesBack;
      public void Dispose() => disposed++;
      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;
    }

    /// <summary>
    /// Keeps only ERROR messages, so tests can assert the exact number of errors a navigation step
    /// produced.
    /// </summary>
    sealed class RecordingLog : ILog {
      public readonly List<string> errors = new List<string>();
      public Log.Level level { get; set; } = Log.Level.DEBUG;
      /// <summary>
      /// Levels at or below the set level are logged, and the default is DEBUG.
      /// </summary>
      public bool willLog(Log.Level l) => l <= level;
      public void log(Log.Level l, string message, Object context) { if (l == Log.Level.ERROR) errors.Add(message); }
    }

    readonly LORVARELAnalytics analytics = new LORVARELAnalytics();
    /// <summary>
    /// Shared by every controller a test builds, so error counts add up across all of them.
    /// </summary>
    readonly RecordingLog log = new RecordingLog();
    /// <summary>
    /// Read through the closures passed in controller, so a new value takes effect on the next back
    /// press.
    /// </summary>
    bool dialogOpen, loading;

    Controller controller(GameUsableScreen first) => new Controller(
      analytics, first, new Subject<ScreenEvent>(), () => dialogOpen, () => loading, log);

    /// <summary>The game's way: the first screen replaces the initial (loading) screen, the others stack up.</summary>
    Controller navigated(params Screen[] screens) {
      // The InitialScreen stands for the loading screen, and the first pushed screen takes its
      // place instead of stacking on it.
      var sc = controller(new InitialScreen());
      foreach (var s in screens) sc.goToNextScreen(s);
      return sc;
    }

    static HistoryStack<GameUsableScreen>.GetTags<ScreenTag> tags => ScreenTags.tagsFor;
    /// <summary>
    /// A set holding the single AFTER_HOT_RESTART tag, matched against the tags that
    /// ScreenTags.tagsFor gives each screen.
    /// </summary>
    static ImmutableSortedSet<ScreenTag> afterRestart => ImmutableSortedSet.Create(ScreenTag.AFTER_HOT_RESTART);

    [Fact]
    public void goesToScreensAndBackWithTheBackKey() {
      var initial = new InitialScreen();
      var sc = controller(initial);
      Screen start = new Screen(E.Start), levelSelect = new Screen(E.LevelSelect);
      sc.goToNextScreen(start);
      sc.goToNextScreen(levelSelect);
      // A frame passes before the null check because Unity's Object.Destroy takes effect only at
      // the end of a frame.
      frames(1);
      Assert.True(initial.gameObject == null);
      Assert.Equal((false, true), (start.gameObject.activeSelf, levelSelect.gameObject.activeSelf));

      Keyboard.press(KeyCode.Escape);
      frames(1);
      Assert.Same(start, sc.active.value);
      Assert.Equal((true, false, 1), (start.gameObject.activeSelf, levelSelect.gameObject.activeSelf, levelSelect.disposed));
      // One view is reported per activation: Loading for the initial screen, then each push, then
      // Start again after the back.
      Assert.Equal(new[] { "Loading", "Start", "Level Select", "Start" },
        analytics.reported.Select(r => ((AE_ScreenView) r.ev).screenName));

      // Start is now the only screen in history, and a back press is expected to keep it active
      // without logging an error.
      Keyboard.press(KeyCode.Escape);
      frames(1);
      Assert.Same(start, sc.active.value);
      Assert.Empty(log.errors);
    }

    [Fact]
    public void aScreenThatKeepsNoHistoryIsReplacedByTheNextOne() {
      Screen levelSelect = new Screen(E.LevelSelect), play = new Screen(E.Play) { recordsNext = false };
      Screen finished = new Screen(E.LevelFinished), worldSelect = new Screen(E.WorldSelect);
      // play keeps no history, so pushing finished disposes and hides it, which leaves Start,
      // LevelSelect and LevelFinished.
      var sc = navigated(new Screen(E.Start), levelSelect, play, finished);
      Assert.Equal((1, false), (play.disposed, play.gameObject.activeSelf));

      // finished is disposed and worldSelect takes its slot. The next back then lands on
      // levelSelect because play is not in the history.
      sc.replaceCurrentScreen(worldSelect);
      Assert.Equal(1, finished.disposed);
      sc.back();
      Assert.Same(levelSelect, sc.active.value);
    }

    [Fact]
    public void restartGoesBackToTheScreenTheLevelWasStartedFrom() {
      Screen start = new Screen(E.Start), carSelect = new Screen(E.CarSelect), levelSelect = new Screen(E.LevelSelect);
      Screen finished = new Screen(E.LevelFinished);
      var sc = navigated(start, carSelect, levelSelect, finished);
      // Unwinds to the nearest screen whose tags include AFTER_HOT_RESTART, which is levelSelect
      // here, and disposes everything above it.
      sc.backToTags(afterRestart, tags);
      Assert.Same(levelSelect, sc.active.value);
      Assert.Equal((1, false), (finished.disposed, finished.gameObject.activeSelf));

      var firstRun = navigated(start = new Screen(E.Start), new Screen(E.Play));
      // A run with no level-select screen falls back to start without logging an error, as the
      // Assert.Empty below shows.
      firstRun.backToTags(afterRestart, tags);
      Assert.Same(start, firstRun.active.value);
      Assert.Empty(log.errors);

      Screen settings = new Screen(E.Settings), about = new Screen(E.About);
      var untagged = navigated(carSelect = new Screen(E.CarSelect), settings, about);
      // With no screen in this history carrying the tag, the controller goes to the bottom screen,
      // disposes the rest and logs a single error.
      untagged.backToTags(afterRestart, tags);
      Assert.Same(carSelect, untagged.active.value);
      Assert.Equal((1, 1), (settings.disposed, about.disposed));
      Assert.Single(log.errors);
    }

    [Fact]
    public void backSkipsTaggedScreensAndAPlainBackGoesOneScreen() {
      Screen carSelect = new Screen(E.CarSelect), levelSelect = new Screen(E.LevelSelect);
      var sc = navigated(new Screen(E.Start), carSelect, levelSelect, new Screen(E.LevelFinished));
      // finished is popped, and levelSelect is skipped because its tags contain AFTER_HOT_RESTART,
      // so carSelect becomes active.
      sc.backSkippingTagged(afterRestart, tags);
      Assert.Same(carSelect, sc.active.value);

      sc.goToNextScreen(levelSelect = new Screen(E.LevelSelect));
      sc.goToNextScreen(new Screen(E.Settings));
      // The default back-click skip set does not match LevelSelect's tags, so this back goes
      // exactly one screen.
      sc.backSkippingTagged(ScreenEventBackClicked.default_.skipIfContainsAnyOfTheseTags, tags);
      Assert.Same(levelSelect, sc.active.value);
    }

    [Fact]
    public void goingToAScreenInTheHistoryGoesBackToItAndToTheActiveOneDoesNothing() {
      Screen start = new Screen(E.Start), settings = new Screen(E.Settings), about = new Screen(E.About);
      var sc = navigated(start, settings, about);
      // Pushing the screen that is already active leaves it active and does not dispose it.
      sc.goToNextScreen(about);
      Assert.Equal((about, 0), (sc.active.value as Screen, about.disposed));

      // Pushing a screen already in history unwinds to it: settings and about are disposed once
      // each and start is shown again. The test expects two errors from these two calls together.
      sc.goToNextScreen(start);
      Assert.Same(start, sc.active.value);
      Assert.Equal((1, 1, true), (settings.disposed, about.disposed, start.gameObject.activeSelf));
      Assert.Equal(2, log.errors.Count);
    }

    [Fact]
    public void backPressesGoFirstToDialogsTheGameAndTheScreen() {
      Screen start = new Screen(E.Start), settings = new Screen(E.Settings);
      var sc = navigated(start, settings);
      void press() { Keyboard.press(KeyCode.Escape); frames(1); }

      // A dialog, loading and then the screen's own handleBack each take one press in turn, so
      // settings stays active through all three.
      dialogOpen = true;
      press();
      dialogOpen = false;
      loading = true;
      press();
      loading = false;
      settings.handlesBack = true;
      press();
      Assert.Same(settings, sc.active.value);

      settings.handlesBack = false;
      // The player input's b action works as back as well as Escape does.
      InputController.playerActions.b.press();
      frames(1);
      Assert.Same(start, sc.active.value);
    }

    [Fact]
    public void aScreensSceneIsHiddenUnderOtherScreensAndUnloadedWhenItLeavesTheHistory() {
      const string memoryPath = "Assets/Scenes/MiniGames/Memory.unity";
      Screen miniGames = new Screen(E.MiniGames), settings = new Screen(E.Settings);
      var sc = navigated(new Screen(E.Start), miniGames);
      // The board stands in for the scene's content, so its active flag and destruction show what
      // the controller did to the scene.
      var board = memoryScene(memoryPath, LoadSceneMode.Additive);
      memoryScreen(sc, memoryPath);
      // A screen that replaces it on the same scene keeps the scene.
      sc.replaceCurrentScreen(new Screen(E.MiniGamePuzzle, sc.active.value.associatedScene));
      Assert.True(board.activeSelf);

      // Pushing settings over the puzzle screen hides the scene's board, and going back to the
      // puzzle shows it again.
      sc.goToNextScreen(settings);
      Assert.False(board.activeSelf);
      sc.back();
      Assert.True(board.activeSelf);
      // Once no screen in history refers to the scene, it is unloaded and board is destroyed,
      // leaving a single loaded scene.
      sc.back();
      Assert.Same(miniGames, sc.active.value);
      Assert.True(board == null);
      Assert.Equal((1, false), (SceneManager.sceneCount, SceneManager.GetSceneByPath(memoryPath).IsValid()));

      // A mini-game loaded in place of every scene: leaving it loads the empty scene.
      board = memoryScene(memoryPath, LoadSceneMode.Single);
      memoryScreen(sc, memoryPath);
      // Leaving a scene that was loaded on its own loads GeneratedBuildInfo.emptyScene in its
      // place, and miniGames' object survives because of DontDestroyOnLoad.
      sc.back();
      Assert.True(board == null);
      Assert.True(SceneManager.GetSceneByPath(GeneratedBuildInfo.emptyScene).IsValid());
      Assert.Equal((1, true), (SceneManager.sceneCount, miniGames.gameObject.activeSelf));
      Assert.Empty(log.errors);
    }

    static GameObject memoryScene(string path, LoadSceneMode mode) {
      SceneManager.LoadSceneAsync(path, mode);
      var board = new GameObject("board");
      SceneManager.MoveGameObjectToScene(board, SceneManager.GetSceneByPath(path));
      return board;
    }

    static void memoryScreen(Controller sc, string path) {
      var sceneRef = new RuntimeSceneRef();
      set(sceneRef, "_scenePath", path);
      var memory = new Screen(E.MiniGameMemory, F.some<IScreenAssociatedScene>(new ScreenAssociatedScene(sceneRef)));
      sc.goToNextScreen(memory);
    }
  }
}
