/*
 * Tests the two-state toggle on a card object. Each test creates the object inactive, attaches a
 * forward and a backward DOTween transition through card, activates it, starts a transition, and
 * advances time with seconds. It then checks the toggle's state (A, Animating or B) and the
 * object's rotation or scale. Extra settings are appended after the forward transition's defaults.
 * The ease test depends on a later entry replacing an earlier one, which is how a rotating card
 * becomes a scaling one.
 */
using System.Linq;
using Assets.Code.MiniGames;
using com.beltelor.TLPLib.dispose;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.MiniGames {
  public class ToggleableTests : EngineTest {
    /// <summary>
    /// Vector3.forward turned 180 degrees about y: the way a turned-over card faces.
    /// </summary>
    static readonly Vector3 flipped = new Vector3(0, 0, -1);

    /// <summary>
    /// Forward turns local y to 180 and back returns it to 0, each in 0.5 s. Neither plays on its
    /// own or is killed when it ends, so both can be replayed.
    /// </summary>
    static TwoStateToggleable card(GameObject go, params (string, object)[] forwardSettings) {
      var forward = add<DOTweenAnimation>(go, new (string, object)[] {
        ("animationType", DOTweenAnimation.AnimationType.LocalRotate), ("endValueV3", new Vector3(0, 180, 0)),
        ("duration", 0.5f), ("autoPlay", false), ("autoKill", false)
      }.Concat(forwardSettings).ToArray());
      // The backward transition takes no extra settings, so delay, loops and ease tests only
      // change the way forward.
      var back = add<DOTweenAnimation>(go,
        ("animationType", DOTweenAnimation.AnimationType.LocalRotate), ("endValueV3", Vector3.zero),
        ("duration", 0.5f), ("autoPlay", false), ("autoKill", false));
      // The toggle plays forward to go from A to B and back to return.
      return add<TwoStateToggleable>(go, ("_transitionForward", forward), ("_transitionBackwards", back));
    }

    /// <summary>
    /// z is 1 for an unturned card, -1 for a flipped one, and near 0 when the card is edge-on.
    /// </summary>
    static Vector3 facing(GameObject go) => go.transform.localRotation * Vector3.forward;

    [Fact]
    public void aMemoryCardTurnsOverAndBackAndReportsClicks() {
      var go = inactive("card");
      // The card is built while inactive and switched on only after its components are set.
      var toggleable = card(go);
      go.SetActive(true);
      var clicks = 0;
      // A click is reported once per pointer click, independent of the card's turn state.
      toggleable.click.subscribe(NoOpDisposableTracker.instance, _ => clicks++);
      toggleable.OnPointerClick(new PointerEventData());
      Assert.Equal(1, clicks);

      // State is Animating as soon as a transition starts, before any time passes.
      toggleable.playForward();
      Assert.Equal(TwoStateToggleable.State.Animating, toggleable.state);
      // 0.25 s is half the 0.5 s turn, so the card is near edge-on and z lies between -0.9 and
      // 0.9.
      seconds(0.25f);
      Assert.InRange(facing(go).z, -0.9f, 0.9f);
      // 0.25 + 0.3 = 0.55 s passes the 0.5 s duration, so the turn is done and the state is B.
      seconds(0.3f);
      Assert.Equal(TwoStateToggleable.State.B, toggleable.state);
      near(flipped, facing(go));

      // The backward transition returns the card to facing forward, with state A.
      toggleable.rollBack();
      seconds(0.55f);
      Assert.Equal(TwoStateToggleable.State.A, toggleable.state);
      near(Vector3.forward, facing(go));

      // Playing forward a second time works because the transitions are not killed when they
      // finish.
      toggleable.playForward();
      seconds(0.55f);
      Assert.Equal(TwoStateToggleable.State.B, toggleable.state);
      near(flipped, facing(go));
    }

    /// <summary>
    /// One theory case per value of the Ease enum.
    /// </summary>
    public static TheoryData<Ease> eases() {
      var data = new TheoryData<Ease>();
      // The cast in foreach turns each boxed enum value back into an Ease.
      foreach (Ease e in System.Enum.GetValues(typeof(Ease))) data.Add(e);
      return data;
    }

    [Theory, MemberData(nameof(eases))]
    public void everyEaseEndsTheTransitionOnItsEndValue(Ease ease) {
      var go = inactive("card");
      // The Scale type and the end value (2, 3, 1) are appended after the rotation defaults and
      // take their place.
      var toggleable = card(go, ("easeType", ease), ("animationType", DOTweenAnimation.AnimationType.Scale),
        ("endValueV3", new Vector3(2, 3, 1)));
      go.SetActive(true);
      toggleable.playForward();
      seconds(0.25f);
      // Half way through, no ease has reached the end scale yet.
      Assert.NotEqual(new Vector3(2, 3, 1), go.transform.localScale);
      seconds(0.3f);
      Assert.Equal(TwoStateToggleable.State.B, toggleable.state);
      // Whatever the ease's curve, the scale ends within 1e-5 of its end value.
      near(new Vector3(2, 3, 1), go.transform.localScale, 1e-5f);
    }

    [Fact]
    public void aDelayedTransitionWaitsItsDelayEachTimeItIsPlayed() {
      var go = inactive("card");
      // A 0.3 s delay before the 0.5 s turn, so the turn ends at 0.8 s.
      var toggleable = card(go, ("delay", 0.3f));
      go.SetActive(true);
      // Two rounds show the delay is waited again on a replay, not only the first time.
      for (var i = 0; i < 2; i++) {
        toggleable.playForward();
        // At 0.28 s the delay is still running, so the card has not moved.
        seconds(0.28f);
        near(Vector3.forward, facing(go));
        // 0.28 + 0.56 = 0.84 s is past 0.8 s.
        seconds(0.56f);
        Assert.Equal(TwoStateToggleable.State.B, toggleable.state);
        near(flipped, facing(go));
        toggleable.rollBack();
        seconds(0.55f);
      }
    }

    [Fact]
    public void aYoyoTransitionCompletesAfterAllItsLoopsBackWhereItStarted() {
      var go = inactive("card");
      // Two linear yoyo loops: 0.5 s out to flipped, then 0.5 s back, 1 s in all.
      var toggleable = card(go, ("loops", 2), ("loopType", LoopType.Yoyo), ("easeType", Ease.Linear));
      go.SetActive(true);
      toggleable.playForward();
      // At 0.52 s the first loop has ended with the card flipped, but the transition is not
      // finished.
      seconds(0.52f);
      Assert.Equal(TwoStateToggleable.State.Animating, toggleable.state);
      Assert.True(facing(go).z < -0.99f);
      // At 1.02 s both loops are done. The state is B, yet the card faces forward again, where it
      // started.
      seconds(0.5f);
      Assert.Equal(TwoStateToggleable.State.B, toggleable.state);
      near(Vector3.forward, facing(go));
    }

    [Fact]
    public void onlyAnIndependentTransitionRunsWhileTheGameIsStopped() {
      var go = inactive("card");
      // Only the forward transition runs on unscaled time; the backward one keeps scaled time.
      var toggleable = card(go, ("isIndependentUpdate", true));
      go.SetActive(true);
      // A time scale of 0 stops scaled time, so only the independent forward transition still
      // advances.
      Time.timeScale = 0;
      toggleable.playForward();
      seconds(0.55f);
      Assert.Equal(TwoStateToggleable.State.B, toggleable.state);
      // The backward transition cannot advance, so the state stays Animating and the card stays
      // flipped.
      toggleable.rollBack();
      seconds(0.55f);
      Assert.Equal(TwoStateToggleable.State.Animating, toggleable.state);
      near(flipped, facing(go));
    }

    [Fact]
    public void aTransitionStopsWhenItsCardIsDestroyed() {
      var go = inactive("card");
      var toggleable = card(go);
      go.SetActive(true);
      toggleable.playForward();
      seconds(0.2f);
      // The card is destroyed at 0.2 s, before the 0.5 s turn ends, so the state is left at
      // Animating.
      Object.Destroy(go);
      seconds(0.5f);
      Assert.Equal(TwoStateToggleable.State.Animating, toggleable.state);
    }
  }
}
