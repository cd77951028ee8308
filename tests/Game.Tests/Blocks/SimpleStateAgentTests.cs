/*
 * Checks which Spine animation and speed a creature's state agent uses after it is hit or killed.
 * The animations helper builds the agent's non-public per-state animation entries by reflection,
 * as they would be set in the editor. The creature is assembled inactive and then activated, and
 * the test runs one frame before hitting it.
 */
using System;
using System.Reflection;
using Code.Blocks;
using com.beltelor.TLPLib.Data;
using Spine.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests.Blocks {
  public class SimpleStateAgentTests : EngineTest {
    /// <summary>The agent's list of animations per state, as set in the editor.</summary>
    static Array animations(params (string state, string name, float timeScale)[] entries) {
      // StateAnimation and State are non-public nested types. Enum.Parse turns each given name
      // into a State value, so a state name that does not exist throws.
      var entryType = typeof(SimpleStateAgent).GetNestedType("StateAnimation", BindingFlags.NonPublic)!;
      var stateType = typeof(SimpleStateAgent).GetNestedType("State", BindingFlags.NonPublic)!;
      var array = Array.CreateInstance(entryType, entries.Length);
      for (var i = 0; i < entries.Length; i++) {
        var entry = Activator.CreateInstance(entryType);
        entryType.GetField("state")!.SetValue(entry, Enum.Parse(stateType, entries[i].state));
        entryType.GetField("name")!.SetValue(entry, entries[i].name);
        entryType.GetField("timeScale")!.SetValue(entry, entries[i].timeScale);
        array.SetValue(entry, i);
      }
      return array;
    }

    [Fact]
    public void aHitCreatureGoesBackToIdlingOrWalkingAndADeadOneStaysDead() {
      var go = inactive("creature");
      var body = add<Rigidbody2D>(go);
      var spine = add<SkeletonAnimation>(go);
      // A stateTime of 1 to 1 fixes each idle or walk spell at one second. The hitDuration of 0.5
      // s is shorter than the 0.6 s the test waits afterwards.
      var agent = add<SimpleStateAgent>(go,
        ("body", body), ("spineAnimation", spine), ("stateTime", new FRange(1, 1)), ("moveSpeed", 3f),
        ("hitDuration", 0.5f),
        ("stateAnimations", animations(("Idle", "idle", 1), ("Walking", "walk", 1), ("Hit", "hit", 2), ("Die", "die", 1)))
      );
      go.SetActive(true);
      frames(1);

      agent.hit();
      Assert.Equal("hit", spine.AnimationName);
      Assert.Equal(2, spine.timeScale);
      seconds(0.6f);
      // After the hit, either idling or walking is accepted. Walking moves at moveSpeed 3 in
      // either direction.
      Assert.Contains(spine.AnimationName, new[] { "idle", "walk" });
      Assert.Equal(1, spine.timeScale);
      if (spine.AnimationName == "walk") Assert.Equal(3, Math.Abs(body.velocity.x));

      agent.die();
      // Three seconds covers several one-second state spells, yet the animation stays on die.
      seconds(3);
      Assert.Equal("die", spine.AnimationName);
    }
  }
}
