/*
 * Adds a promoted car to a promotion's start data. PromoCarData wraps the car's binding and
 * compares by it, and the Init constructors take either the car alone or the car with the video
 * and pictures.
 */
using System;
using Assets.Code.Cars;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Ads.GreedyGame {
  public partial class GreedyGamePromotion {
    /// <summary>The car a campaign promotes: the car select offers it in the unlock slot.</summary>
    public struct PromoCarData : IEquatable<PromoCarData> {
      public readonly CarBinding carBinding;

      public PromoCarData(CarBinding carBinding) { this.carBinding = carBinding; }

      /// <summary>
      /// Uses the static object.Equals: two null bindings count as equal, and otherwise the
      /// binding's own Equals decides.
      /// </summary>
      public bool Equals(PromoCarData other) => Equals(carBinding, other.carBinding);
      public override bool Equals(object obj) => obj is PromoCarData other && Equals(other);
      /// <summary>
      /// A null binding hashes to 0, so two null-bound values, which Equals counts as equal, hash
      /// alike.
      /// </summary>
      public override int GetHashCode() => carBinding == null ? 0 : carBinding.GetHashCode();
      public override string ToString() => $"{nameof(PromoCarData)}({carBinding})";
    }

    public partial class Init {
      /// <summary>The promoted car, when the campaign has one.</summary>
      public Option<PromoCarData> promoCarDataOpt { get; }

      /// <summary>
      /// Takes the car only: both picture arrays keep the empty arrays from their field
      /// initializers, and the video stays at its default.
      /// </summary>
      public Init(Option<PromoCarData> promoCarDataOpt = default) { this.promoCarDataOpt = promoCarDataOpt; }

      /// <summary>
      /// Runs the video-and-pictures constructor first and then sets the car. The property is
      /// get-only, so it can only be set in a constructor.
      /// </summary>
      public Init(
        Option<PromoCarData> promoCarDataOpt, Option<VideoData> videoDataOpt,
        System.Collections.Immutable.ImmutableArray<UnityEngine.Texture2D> billboardTextures,
        System.Collections.Immutable.ImmutableArray<UnityEngine.Texture2D> coinTextures
      ) : this(videoDataOpt, billboardTextures, coinTextures) { this.promoCarDataOpt = promoCarDataOpt; }
    }
  }
}
