/*
 * Tests the pure drive rules: the mode picked from the two buttons, health bounds and reset, and
 * which revive point a lost car is put back at, including the check on revive point input.
 */
using System.Collections.Immutable;
using Assets.Code;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using Xunit;

namespace Game.Tests.Play {
  /// <summary>The rules the drive rests on: the drive mode the buttons give, the HP's bounds, the revive point.</summary>
  public class DriveRulesTests {
    /// <summary>
    /// A single held button picks its direction; both or neither give Nothing.
    /// </summary>
    [Theory]
    [InlineData(true, false, BaseCar.DriveMode.AccelerateForward)]
    [InlineData(false, true, BaseCar.DriveMode.AccelerateBackward)]
    [InlineData(true, true, BaseCar.DriveMode.Nothing)]
    [InlineData(false, false, BaseCar.DriveMode.Nothing)]
    public void theDriveModeIsTheOneButtonHeld(bool forwards, bool backwards, BaseCar.DriveMode mode) =>
      Assert.Equal(mode, BaseCar.driveMode(forwards, backwards));

    /// <summary>
    /// Rows: 2 + 5 is capped at a maximum of 3; with no maximum, 2 - 5 stops at 0 and 2 + 4 reaches
    /// 6. After each row, reset brings back the starting hp.
    /// </summary>
    [Theory]
    [InlineData(2, 3, 5, 3)]
    [InlineData(2, -1, -5, 0)]
    [InlineData(2, -1, 4, 6)]
    public void hpGainedStopsAtTheMaximumAndHpLostAtNone(int hp, int max, int change, int after) {
      // A negative max in the data stands for no maximum, that is, None.
      var health = new BaseCar.Health(RxRef.a((uint) hp), max < 0 ? Option<uint>.None : F.some((uint) max), (uint) hp);
      health.addHealth(change);
      Assert.Equal((uint) after, health.currentHealth.value);
      health.reset();
      Assert.Equal((uint) hp, health.currentHealth.value);
    }

    /// <summary>
    /// Points sit at x 0, 50 and 100. At x 60 the last point passed is 50, or 0 when the previous
    /// segment is asked for. At x -5 the result is 0. At x 130 with the previous segment asked for,
    /// it is 50.
    /// </summary>
    [Theory]
    [InlineData(60, false, 50)]
    [InlineData(60, true, 0)]
    [InlineData(-5, false, 0)]
    [InlineData(130, true, 50)]
    public void aLostCarIsRevivedAtTheLastRevivePointItPassed(float x, bool inPreviousSegment, float revivedAt) {
      // create validates the points and returns either an error or valid input.
      var points = CarPathProgressManager.ValidatedInput.create(ImmutableArray.Create(
        new Vector2(0, 0), new Vector2(50, 2), new Vector2(100, 0)));
      // Only x is compared, so the y of 2 at the middle point does not matter.
      Assert.Equal(revivedAt, new CarPathProgressManager(points.rightValue.get).getClosestSegmentEnd(new Vector2(x, 0), inPreviousSegment).x);
    }

    [Fact]
    public void revivePointsMustBeSomeEachRightOfTheOneBefore() {
      // An empty list is rejected.
      Assert.True(CarPathProgressManager.ValidatedInput.create(ImmutableArray<Vector2>.Empty).isLeft);
      // Two points at the same x are rejected, since each must lie to the right of the one before.
      Assert.True(CarPathProgressManager.ValidatedInput.create(ImmutableArray.Create(new Vector2(5, 0), new Vector2(5, 1))).isLeft);
    }
  }
}
