/*
 * Drives screen navigation on top of HistoryStack, exposing the active screen as a reactive value.
 * Every change of active makes the new screen's GameObject active, calls its onEnter and reports a
 * screen view to analytics. Forward moves call onLeave on the current screen, then push or replace
 * it on the stack, then set active. Back moves pop by a predicate and then set active to the new
 * top. Each frame it polls Escape and the active screen's back action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.beltelor.TLPLib.Functional;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.dispose;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;

namespace Assets.modules.screen_controller {
  public class ScreenController<TScreen, TScreenEvent, TScreenType> where TScreen : IUsableScreen<TScreenType> {
    public delegate bool IgnoreBackClicks();

    public IRxVal<TScreen> active { get { return _active; } }

    public readonly Subject<TScreenEvent> eventStream;

    private readonly HistoryStack<TScreen> stack;
    private readonly IRxRef<TScreen> _active;
    private readonly IDisposableTracker tracker = new DisposableTracker();
    private readonly IEqualityComparer<TScreen> comparer;
    private readonly Fn<bool> userClickedBackHanded;
    private readonly IgnoreBackClicks ignoreBackPresses;
    private readonly ILog log;

    public ScreenController(
      LORVARELAnalytics analytics, TScreen initialScreen,
      Subject<TScreenEvent> eventStream,
      Fn<bool> userClickedBackHanded = null,
      IgnoreBackClicks ignoreBackPresses = null,
      ILog _log = null,
      IEqualityComparer<TScreen> comparer = null
    ) {
      this.eventStream = eventStream;
      // Missing callbacks default to returning false, so they never block back handling.
      this.ignoreBackPresses = ignoreBackPresses ?? (() => false);
      this.userClickedBackHanded = userClickedBackHanded ?? (() => false);
      this.comparer = comparer ?? Smooth.Collections.EqComparer<TScreen>.Default;
      log = (_log ?? Log.d).withScope(nameof(ScreenController<TScreen, TScreenEvent, TScreenType>));

      stack = new HistoryStack<TScreen>(initialScreen);
      _active = RxRef.a(stack.current);
      _active.subscribe(tracker, s => {
        if (log.isDebug()) log.debug($"active = {s.analyticsScreenName()}");
        s.gameObject.SetActive(true);
        s.onEnter();
        analytics.report(new AE_ScreenView(s.analyticsScreenName()));
      });
      ASync.EveryFrame(update);
    }

    private bool update() {
      if (Input.GetKeyDown(KeyCode.Escape)
       || active.value.backAction.WasPressed) {
        userClickedBack();
      }
      return true;
    }

    [PublicAPI]
    public void userClickedBack() {
      // The checks run in order and stop at the first true one. The screen's own handleBack is
      // asked only if neither external hook consumed the press, and a single-entry stack never
      // pops.
      if (userClickedBackHanded() || ignoreBackPresses() || _active.value.handleBack() || stack.size == 1) return;
      back();
    }

    [PublicAPI]
    public void back() {
      // Pops unconditionally. On a one-entry stack, Once finds no match, popAmount drops from 1 to
      // 0, an error is logged and the screen stays put.
      stack.pop(HistoryStack<TScreen>.Once.instance, log);
      _active.value = stack.current;
    }

    [PublicAPI]
    public void backTo(IUsableScreen screen) =>
      backByPredicate(new HistoryStack<TScreen>.ToScreen(screen));

    [PublicAPI]
    public void backToTags<Tag>(ImmutableSortedSet<Tag> tags, HistoryStack<TScreen>.GetTags<Tag> getTags) =>
      backByPredicate(new HistoryStack<TScreen>.ByScreenTags<Tag>(tags, getTags, true));

    [PublicAPI]
    public void backSkippingTagged<Tag>(ImmutableSortedSet<Tag> skipIfHasAnyOfTheseTags,
      HistoryStack<TScreen>.GetTags<Tag> getTags) =>
      backByPredicate(new HistoryStack<TScreen>.ByScreenTags<Tag>(skipIfHasAnyOfTheseTags, getTags, false));

    private void backByPredicate(HistoryStack<TScreen>.PopPredicate predicate) {
      stack.pop(predicate, log);
      _active.value = stack.current;
    }

    [PublicAPI]
    public void goToNextScreen(TScreen newScreen) =>
      goToScreen(newScreen, !stack.current.recordInHistory(newScreen));

    [PublicAPI]
    public void replaceCurrentScreen(TScreen newScreen) => goToScreen(newScreen, true);

    [PublicAPI]
    public void logStackState(ILog log, Log.Level level, string message) {
      stack.logStackState(log, level, message);
    }

    private void goToScreen(TScreen newScreen, bool replace) {
      // A screen equal to the active one (per comparer) is rejected with only an error log.
      if (comparer.Equals(newScreen, _active.value)) {
        stack.logStackState(log, Log.Level.ERROR, "Trying to go to same screen!");
      }
      else if (stack.contains(newScreen)) {
        stack.logStackState(
          log, Log.Level.ERROR, $"New screen {newScreen} ({nameof(replace)}={replace}) is already in the screens stack, " +
          "going back to it instead!"
        );
        backTo(newScreen);
      }
      else {
        stack.current.onLeave();
        if (replace) stack.replace(newScreen, log);
        else stack.push(newScreen, log);
        // Setting active triggers the subscription that enables the screen and calls its onEnter.
        _active.value = newScreen;
      }
    }
  }
}
