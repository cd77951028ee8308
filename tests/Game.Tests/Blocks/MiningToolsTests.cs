/*
 * Checks that owned mining tools are kept as a set saved in the player's prefs, and that the
 * no-tool indicator shows the tool a block needs for a limited time. The tests reach the game's
 * private statics by reflection through field, clear the owned set with noTools, and read the
 * saved copy back with the game's own serializer. The indicator is built inactive, given its
 * children and events, then activated. It is driven by pushing options of tools into a subject
 * passed to its Init.
 */
using System.Collections.Immutable;
using System.Reflection;
using Assets.modules.code_events.Events;
using Code.Blocks;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Code.Blocks.MiningTools.MiningTool;

namespace Game.Tests.Blocks {
  public class MiningToolsTests : EngineTest {
    /// <summary>
    /// Reads a private static of MiningTools by name; if the name does not match a field, GetField
    /// gives null and GetValue then throws instead of returning a default.
    /// </summary>
    static T field<T>(string name) =>
      (T) typeof(MiningTools).GetField(name, BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null);

    /// <summary>The owned tools live in a static of the game, kept from test to test: start each from none.</summary>
    internal static void noTools() =>
      field<PrefVal<ImmutableHashSet<MiningTools.MiningTool>>>("_set").value = ImmutableHashSet<MiningTools.MiningTool>.Empty;

    /// <summary>The tools saved in the player's prefs, read as the game reads them when it starts.</summary>
    static ImmutableHashSet<MiningTools.MiningTool> savedTools() =>
      PrefVal.player.hashSet("Mining item list", field<ISerializedRW<MiningTools.MiningTool>>("serializedRw")).value;

    (NoToolIndicator backing, GameObject[] indicators, CountingEvent[] events) indicator(float activeSeconds) {
      // The object stays inactive while the children, events and fields are added, and is
      // activated only once everything is set.
      var go = inactive("no tool indicator");
      var indicators = new GameObject[5];
      var events = new CountingEvent[5];
      for (var i = 0; i < 5; i++) {
        // Children are named from enum values 0 to 4, and the tests assume that order matches the
        // fields set below; for example, Shovel lights indicators[2] and LavaBucket indicators[4].
        indicators[i] = new GameObject(((MiningTools.MiningTool) i).ToString());
        indicators[i].transform.SetParent(go.transform);
        // One counting event per tool, all on the same object, so each tool's calls can be read by
        // index.
        events[i] = add<CountingEvent>(go);
      }
      // _activeTime is how long an indicator stays shown; activeSeconds of 1 gives the one-second
      // window that both tests time against.
      var backing = add<NoToolIndicator>(go,
        ("_activeTime", activeSeconds.seconds()),
        ("_pickaxe", indicators[0]), ("_axe", indicators[1]), ("_shovel", indicators[2]),
        ("_waterBucket", indicators[3]), ("_lavaBucket", indicators[4]),
        ("onPickaxe", new CodeEvent[] { events[0] }), ("onAxe", new CodeEvent[] { events[1] }),
        ("onShovel", new CodeEvent[] { events[2] }), ("onWaterBucket", new CodeEvent[] { events[3] }),
        ("onLaveBucket", new CodeEvent[] { events[4] })
      );
      go.SetActive(true);
      return (backing, indicators, events);
    }

    /// <summary>
    /// Whether each indicator is shown, in tool order; new bool[5] stands for all of them hidden.
    /// </summary>
    static bool[] shown(GameObject[] indicators) => System.Array.ConvertAll(indicators, g => g.activeSelf);

    [Fact]
    public void ownedToolsAreKeptAndTheIndicatorShowsForAWhileTheToolABlockNeeds() {
      // The owned set is a static that outlives earlier tests, so this test starts it empty.
      noTools();
      MiningTools.addItem(Axe);
      // Adding Axe twice keeps one entry, as the saved set checked below shows.
      MiningTools.addItem(Axe);
      Assert.True(MiningTools.has(Axe));
      Assert.False(MiningTools.has(Pickaxe));
      // After the reset, the prefs still hold exactly one Axe, read the way the game reads it when
      // it starts.
      EngineLoop.reset();
      Assert.Equal(new[] { Axe }, savedTools());

      var (backing, indicators, events) = indicator(1);
      var missingTool = new Subject<Option<MiningTools.MiningTool>>();
      new NoToolIndicator.Init(backing, missingTool);
      // Before any missing tool is pushed, nothing is shown.
      Assert.Equal(new bool[5], shown(indicators));

      // Shovel shows only its own indicator, at index 2, and fires only its own event, once.
      missingTool.push(F.some(Shovel));
      Assert.Equal(new[] { false, false, true, false, false }, shown(indicators));
      Assert.Equal(new[] { 0, 0, 1, 0, 0 }, System.Array.ConvertAll(events, e => e.calls));
      // 1.1 s is past the 1 s active time, so the indicator hides again.
      seconds(1.1f);
      Assert.Equal(new bool[5], shown(indicators));
    }

    [Fact]
    public void theIndicatorRestartsItsTimeForANewMissingToolAndHidesWhenNoToolIsMissing() {
      var (backing, indicators, _) = indicator(1);
      var missingTool = new Subject<Option<MiningTools.MiningTool>>();
      new NoToolIndicator.Init(backing, missingTool);

      missingTool.push(F.some(Axe));
      seconds(0.6f);
      // Pushing Axe again at 0.6 s restarts the timer: at 1.2 s the indicator is still shown, and
      // by 1.7 s (1.1 s after the second push) it is hidden.
      missingTool.push(F.some(Axe));
      seconds(0.6f);
      Assert.True(indicators[1].activeSelf);
      seconds(0.5f);
      Assert.False(indicators[1].activeSelf);

      // A None pushed right after a tool hides every indicator at once, without waiting for the
      // timer.
      missingTool.push(F.some(LavaBucket));
      missingTool.push(Option<MiningTools.MiningTool>.None);
      Assert.Equal(new bool[5], shown(indicators));
    }
  }
}
