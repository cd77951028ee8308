/*
 * Checks that the garage binding's intro tween slides its two chain transforms and hook from
 * offsets on the left back to their built local positions. The transforms are bound into an
 * inactive object that is then activated, and the tween is sampled at the start, midway and after
 * its end.
 */
using Assets.Code.Screens.CarCustomization;
using com.beltelor.TLPLib.Tween.fun_tween;
using UnityEngine;
using Xunit;

namespace Game.Tests.Screens {
  /// <summary>Job 21: the garage's intro slides its chains and hook in from the left to where they hang.</summary>
  public class GarageIntroTests : EngineTest {
    [Fact]
    public void theChainsAndHookSlideInTogetherAlongTheEase() {
      Transform at(string name, float x) {
        var t = new GameObject(name).transform;
        t.localPosition = new Vector3(x, 10, 0);
        return t;
      }
      Transform chains = at("chains", 0), chains2 = at("chains2", 0), hook = at("hook", 50);
      var go = inactive("garage");
      var garage = add<CarCustomizationGarageBinding>(go, ("_chains", chains), ("_chains2", chains2), ("_hook", hook));
      go.SetActive(true);

      var intro = garage.createIntroAnimation(Eases.quadOut, 2);
      Assert.Equal(2f, intro.duration);
      intro.managed().play();
      near(new Vector3(-220, 10, 0), chains.localPosition);
      near(new Vector3(-60, 10, 0), chains2.localPosition);
      near(new Vector3(-45, 10, 0), hook.localPosition);
      seconds(1);
      // At 1 s of 2 the quadratic ease-out has covered 1 - (1 - 0.5)² = 0.75, so a quarter of each
      // offset is left: chains at -220 · 0.25 = -55, and the hook at 50 - 95 · 0.25 = 26.25.
      near(new Vector3(-220 * 0.25f, 10, 0), chains.localPosition, 0.5f);
      near(new Vector3(50 - 95 * 0.25f, 10, 0), hook.localPosition, 0.5f);
      // Going past the 2 s duration lets every transform settle exactly where it was built.
      seconds(1.1f);
      near(new Vector3(0, 10, 0), chains.localPosition);
      near(new Vector3(0, 10, 0), chains2.localPosition);
      near(new Vector3(50, 10, 0), hook.localPosition);
    }
  }
}
