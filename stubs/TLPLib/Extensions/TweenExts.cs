// Replacement of the library's extensions on DOTween tweens.
using System;
using DG.Tweening;

namespace com.beltelor.TLPLib.Extensions {
  public static class TweenExts {
    /// <summary>Disposing it kills the tween.</summary>
    public static IDisposable toDisposable(this DG.Tweening.Tween tween) => new TweenDisposable(tween);

    /// <summary>Completes once the tween has reached its end or was killed (checked each frame).</summary>
    public static Concurrent.Future<Functional.Unit> toFuture(this DG.Tweening.Tween tween) =>
      Concurrent.Future.a<Functional.Unit>(promise => Concurrent.ASync.EveryFrame(() => {
        if (!tween.IsComplete() && tween.IsActive()) return true;
        promise.complete(Functional.F.unit);
        return false;
      }));

    sealed class TweenDisposable : IDisposable {
      readonly DG.Tweening.Tween tween;
      public TweenDisposable(DG.Tweening.Tween tween) { this.tween = tween; }
      public void Dispose() => tween.Kill();
    }
  }
}
