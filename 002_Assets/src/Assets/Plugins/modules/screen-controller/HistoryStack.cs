/*
 * Keeps a screen navigation history whose top entry is the shown screen, and hides, unhides,
 * disposes and unloads the Unity scenes tied to each screen as screens are pushed, replaced or
 * popped. replace and pop read SceneManager's loaded scene count once and pass it by ref into
 * cleanupScreen, which lowers it after each async unload. pop walks the stack from the top with a
 * PopPredicate to decide how many screens to drop, and the nested predicate types pick that target
 * by position, by identity or by tags.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.Immutable;
using Assets.modules.screen_controller;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Logger;
using UnityEngine.SceneManagement;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;

namespace Assets.modules.screen_controller {
  /// <summary>
  /// The constructor pushes one screen, replace pops one and pushes one, and pop leaves at least
  /// the bottom screen, so the stack is never empty and Peek in current does not throw.
  /// </summary>
  public class HistoryStack<TScreen> where TScreen : IUsableScreen {
    private readonly Stack<TScreen> stack = new Stack<TScreen>();

    public TScreen current { get { return stack.Peek(); } }
    public int size { get { return stack.Count; } }

    public HistoryStack(TScreen current) { stack.Push(current); }

    public bool contains(TScreen screen) { return stack.Contains(screen); }

    /// <summary>
    /// The previous screen is neither disposed nor left, so a later pop can return to it and unhide
    /// its scenes again.
    /// </summary>
    public void push(TScreen newScreen, ILog log) {
      if (log.isDebug()) logStackState(log, Log.Level.DEBUG, "Pushing to top of history stack, " +
        $"{nameof(newScreen)}={newScreen}");
      var prevScreen = stack.Peek();
      if (prevScreen.associatedScene != newScreen.associatedScene) {
        foreach (var scene in prevScreen.associatedScene) {
          scene.hide(log);
        }
      }
      stack.Push(newScreen);
      setupScreen(newScreen, log);
    }

    public void replace(TScreen newScreen, ILog log) {
      var loadedSceneCount = getLoadedSceneCount(log);
      if (log.isDebug()) logStackState(log, Log.Level.DEBUG,
        $"Replacing top of history stack, {nameof(newScreen)}={newScreen}, "
        + $"{nameof(loadedSceneCount)}={loadedSceneCount}");
      // The old screen leaves the stack before cleanupScreen runs, so its own scenes do not count
      // as still in use.
      var oldScreen = stack.Pop();
      stack.Push(newScreen);
      cleanupScreen(oldScreen, ref loadedSceneCount, log);
      setupScreen(newScreen, log);
    }

    public void pop(PopPredicate predicate, ILog log) {
      var loadedSceneCount = getLoadedSceneCount(log);
      if (log.isDebug()) logStackState(log, Log.Level.DEBUG,
        $"Popping history stack, {nameof(predicate)}={predicate}, "
        + $"{nameof(loadedSceneCount)}={loadedSceneCount}");
      uint popAmount = 0;
      // Stack enumeration runs from top to bottom, so index 0 is the current screen; with Once on
      // a stack of three, the match is at index 1 and popAmount is 1.
      foreach (var screen in stack) {
        if (predicate.matches(popAmount, screen)) break;
        popAmount++;
      }
      // With no match, popAmount equals Count. Decrementing it keeps the bottom screen, so a stack
      // of three pops two.
      if (popAmount == stack.Count) {
        logStackState(log, Log.Level.ERROR, $"Unable to find a screen in stack by {predicate}! " +
          $"Going back to first screen.");
        popAmount--;
      }
      if (popAmount != 0) {
        /* Popping more than once does not take screen architecture into account!!! */
        current.onLeave();
      } else {
        logStackState(
          log, Log.Level.ERROR, $"Trying to go back to same screen with {predicate}!"
        );
      }
      for (var i = 0; i < popAmount; i++) {
        var oldScreen = stack.Pop();
        cleanupScreen(oldScreen, ref loadedSceneCount, log);
      }
      // The surviving top screen gets its scenes unhidden, including when nothing was popped.
      var currentScreen = stack.Peek();
      setupScreen(currentScreen, log);
    }

    private string debugStackState => stack.Select(a => a.analyticsScreenName()).mkStringEnum(", ", "[", "]");

    public void logStackState(ILog log, Log.Level level, string message) {
      log.log(level, $"{message}\nCurrent stack state is: {debugStackState}");
    }

    private static int getLoadedSceneCount(ILog log) {
      var loadedSceneCount = SceneManager.sceneCount;
      // A count of 0 is logged but still returned, and cleanupScreen then takes the unload branch
      // rather than the empty-scene branch.
      if (loadedSceneCount == 0) log.error("WTF Unity, we have 0 loaded scenes!");
      return loadedSceneCount;
    }

    private void cleanupScreen(IUsableScreen oldScreen, ref int loadedSceneCount, ILog log) {
      var isDebug = log.isDebug();
      if (isDebug) {
        log.debug($"Cleaning up {oldScreen}.");
      }
      oldScreen.Dispose();

      foreach (var oldScene in oldScreen.associatedScene) {
        // True only when no entry collected from the remaining screens' associatedScene equals
        // oldScene, so scenes shared with a screen still on the stack stay loaded.
        var stackHas = stack.collect(s => s.associatedScene).All(s => s != oldScene);
        if (stackHas) {
          // Disable before unloading
          var rootObjectsScene = SceneManager.GetSceneByPath(oldScene.sceneRef.scenePath);
          foreach (var rootObject in rootObjectsScene.GetRootGameObjects()) {
            rootObject.SetActive(false);
          }
          // The only loaded scene cannot be unloaded, so LoadScene in its default single mode
          // replaces it; the count is not lowered here.
          if (loadedSceneCount == 1) {
            if (isDebug) log.debug("Unloading last scene by loading empty scene");
            SceneManager.LoadScene(GeneratedBuildInfo.emptyScene);
          }
          else {
            if (isDebug) {
              log.debug($"Unloading scene {oldScene.sceneRef.scenePath}, current loaded scenes = "
                + $"{loadedSceneCount}");
            }
            SceneManager.UnloadSceneAsync(oldScene.sceneRef.scenePath);
            // UnloadSceneAsync finishes later, so the local count is lowered to keep later unloads
            // in this pass or loop from trying to unload the last scene.
            loadedSceneCount--;
          }
        }
      }
    }

    private static void setupScreen(IUsableScreen currentScreen, ILog log) {
      foreach (var scene in currentScreen.associatedScene) {
        if (log.isDebug()) log.debug($"Setting up associated scene {scene} for {currentScreen}");
        scene.unhide(log);
      }
    }

    /// <summary>
    /// pop asks this for each screen from the top with its index, where 0 is the current screen,
    /// and stops at the first true.
    /// </summary>
    public interface PopPredicate {
      bool matches(uint currentScreenIndex, TScreen screen);
    }

    public class Once : PopPredicate {
      public static readonly Once instance = new Once();

      private Once() { }

      public bool matches(uint currentScreenIndex, TScreen screen) => currentScreenIndex == 1;

      public override string ToString() => "Once";
    }

    public class ToScreen : PopPredicate {
      private readonly IUsableScreen screen;

      public ToScreen(IUsableScreen screen) { this.screen = screen; }

      /// <summary>
      /// Compares references through the interface. Targeting the current screen matches at index
      /// 0, so nothing is popped and an error is logged.
      /// </summary>
      public bool matches(uint currentScreenIndex, TScreen screen) => screen.upcast(default(IUsableScreen)) == this.screen;
      
      public override string ToString() => $"{nameof(ToScreen)}({screen})";
    }

    public class ByScreenTags<Tag> : PopPredicate {
      private readonly ImmutableSortedSet<Tag> tags;
      private readonly bool shouldMatchTag;
      private readonly GetTags<Tag> getScreenTags;

      public ByScreenTags(ImmutableSortedSet<Tag> tags, GetTags<Tag> getScreenTags, bool shouldMatchTag) {
        this.tags = tags;
        this.getScreenTags = getScreenTags;
        this.shouldMatchTag = shouldMatchTag;
      }

      public bool matches(uint currentScreenIndex, TScreen screen) {
        // Index 0 never matches, so the current screen is always popped; the first lower screen
        // whose tag overlap equals shouldMatchTag becomes the new top.
        var skipCurrentScreen = currentScreenIndex == 0;
        return !skipCurrentScreen && getScreenTags(screen).Overlaps(tags) == shouldMatchTag;
      }

      public override string ToString() => $"{nameof(ByScreenTags<Tag>)}({tags.mkStringEnum(", ", "[", "]")}, match={shouldMatchTag})";
    }

    public delegate ImmutableSortedSet<Tag> GetTags<Tag>(TScreen screen);
  }
}
