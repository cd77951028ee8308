/*
 * Turns an animated toggle on and off and follows its on and off objects and its icon's scale over
 * engine time. Turning on shows the on object and bounces the icon to about 1.15 by 0.15 s, then
 * back to 1 by 0.3 s, where it stays. Turning off swaps the objects and leaves the scale at 1.
 */
using Assets.Code.Screens.Bindings;
using UnityEngine;
using Xunit;

namespace Game.Tests.Screens {
  /// <summary>Jobs 13 and 21: a toggle turned on shows its on state and bounces its icon up and back.</summary>
  public class AnimatedToggleTests : EngineTest {
    [Fact]
    public void turningOnShowsOnAndBouncesTheIconOnceTurningOffDoesNotBounce() {
      GameObject on = new GameObject("on"), off = new GameObject("off"), icon = new GameObject("icon");
      var go = inactive("toggle");
      var toggle = add<AnimatedToggleBinding>(go, ("_on", on), ("_off", off), ("animateOnEnable", icon.transform));
      go.SetActive(true);

      toggle.setEnabled(true);
      Assert.True(on.activeSelf);
      Assert.False(off.activeSelf);
      seconds(0.15f);
      near(Vector3.one * 1.15f, icon.transform.localScale, 0.01f);
      seconds(0.15f);
      near(Vector3.one, icon.transform.localScale, 0.01f);
      seconds(0.3f);
      near(Vector3.one, icon.transform.localScale);

      toggle.setEnabled(false);
      Assert.False(on.activeSelf);
      Assert.True(off.activeSelf);
      seconds(0.1f);
      near(Vector3.one, icon.transform.localScale);
    }
  }
}
