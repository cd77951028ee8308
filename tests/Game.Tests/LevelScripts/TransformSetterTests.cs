/*
 * Checks that the on-awake setters move their target as soon as their object is activated,
 * covering world position, local position, scale and rotation under a parent at x 10 scaled by 2.
 */
using Assets.MiniScripts.TransformSetters;
using UnityEngine;
using Xunit;

namespace Game.Tests.LevelScripts {
  public class TransformSetterTests : EngineTest {
    [Fact]
    public void settersPlaceTheirTargetOnAwake() {
      var parent = new GameObject("parent").transform;
      parent.position = new Vector3(10, 0, 0);
      parent.localScale = new Vector3(2, 2, 2);
      var target = new GameObject("target").transform;
      target.SetParent(parent, false);

      var go = inactive("setters");
      add<SetPositionOnAwake>(go, ("target", target), ("value", new Vector3(4, 6, 0)));
      go.SetActive(true);
      near(new Vector3(4, 6, 0), target.position);
      // World (4,6) under a parent at x 10 with scale 2 is local ((4-10)/2, 6/2), which is (-3,
      // 3).
      near(new Vector3(-3, 3, 0), target.localPosition);

      var go2 = inactive("setters2");
      add<SetLocalPositionOnAwake>(go2, ("target", target), ("value", new Vector3(1, 0, 0)));
      add<SetScaleOnAwake>(go2, ("target", target), ("value", new Vector3(3, 3, 3)));
      add<SetRotationOnAwake>(go2, ("target", target), ("value", new Vector3(0, 0, 90)));
      go2.SetActive(true);
      // Local x 1 under the parent gives world 10 + 1*2 = 12. Local scale 3 times the parent's 2
      // gives 6, and a 90 degree z rotation turns right to world up.
      near(new Vector3(12, 0, 0), target.position);
      near(new Vector3(6, 6, 6), target.lossyScale);
      near(90, target.localEulerAngles.z);
      near(new Vector3(0, 1, 0), target.right);
    }
  }
}
