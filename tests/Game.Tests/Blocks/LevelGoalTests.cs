/*
 * Tests ItemsToCollect, a goal over a list of items that are each collected when destroyed. A
 * CountingEvent in its completion list counts how often the goal is reached. Destroyed objects are
 * gone only after a frame, so each step waits one before asserting.
 */
using System;
using Assets.modules.code_events.Events;
using Code.Blocks;
using com.beltelor.TLPLib.Components.Forwarders;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.Blocks {
  public class LevelGoalTests : EngineTest {
    (ItemsToCollect goal, OnDestroyForwarder[] items, CountingEvent done) level(int count) {
      // Built inactive so the items and completion event are set before the goal starts.
      var go = inactive("items to collect");
      var items = new OnDestroyForwarder[count];
      for (var i = 0; i < count; i++) items[i] = new GameObject("item " + i).AddComponent<OnDestroyForwarder>();
      var done = add<CountingEvent>(go);
      var goal = add<ItemsToCollect>(go, ("_collectables", items), ("_onComplete", new CodeEvent[] { done }));
      go.SetActive(true);
      return (goal, items, done);
    }

    [Fact]
    public void theGoalIsReachedOnceEveryItemIsCollected() {
      var (goal, items, done) = level(3);
      Object.Destroy(items[2].gameObject);
      Object.Destroy(items[0].gameObject);
      frames(1);
      Assert.Equal(0, done.calls);
      // Only item 1's object still exists; the two destroyed ones leave no object behind.
      Assert.Equal(new[] { false, true, false }, Array.ConvertAll(goal.collectables.strict, c => c.goOpt.isSome));

      Object.Destroy(items[1].gameObject);
      frames(1);
      // Reached exactly once, on the last item.
      Assert.Equal(1, done.calls);
    }

    [Fact]
    public void aGoalThatIsGoneIsNotReachedByLaterCollections() {
      var (goal, items, done) = level(2);
      Object.Destroy(items[0].gameObject);
      // The goal is destroyed before its last item, so that item's collection reaches nothing.
      Object.Destroy(goal.gameObject);
      frames(1);
      Object.Destroy(items[1].gameObject);
      frames(1);
      Assert.Equal(0, done.calls);
    }
  }
}
