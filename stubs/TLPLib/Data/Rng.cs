// Replacement of the library's Rng: a random number generator kept as a value (xorshift64*). Each draw is read
// from the generator it is called on and writes the generator of the next draw into `ref rng`, so the same seed
// always gives the same numbers.
using System;

namespace com.beltelor.TLPLib.Data {
  public struct Rng {
    public struct Seed {
      public readonly ulong value;

      /// <summary>A state of zero would give only zeros, so it is moved off zero.</summary>
      public Seed(ulong value) { this.value = value == 0 ? 0x9E3779B97F4A7C15UL : value; }
    }

    public readonly Seed seed;

    public Rng(Seed seed) { this.seed = seed; }

    public static Seed nowSeed => new Seed((ulong) DateTime.Now.Ticks);
    public static Rng now => new Rng(nowSeed);

    ulong nextULong(ref Rng rng) {
      var x = seed.value;
      x ^= x >> 12;
      x ^= x << 25;
      x ^= x >> 27;
      rng = new Rng(new Seed(x));
      return x * 0x2545F4914F6CDD1DUL;
    }

    /// <summary>Any int.</summary>
    public int nextInt(ref Rng rng) => unchecked((int) (nextULong(ref rng) >> 32));

    public bool nextBool(ref Rng rng) => (nextULong(ref rng) >> 63) == 1;

    /// <summary>From 0 (included) to 1 (excluded).</summary>
    public float nextFloat(ref Rng rng) => (nextULong(ref rng) >> 40) / (float) (1UL << 24);

    /// <summary>From range.from (included) to range.to (excluded).</summary>
    public float nextFloatInRange(FRange range, ref Rng rng) =>
      range.from + (range.to - range.from) * nextFloat(ref rng);

    /// <summary>From range.from to range.to, both included.</summary>
    public int nextIntInRange(Range range, ref Rng rng) =>
      range.from + (int) (nextULong(ref rng) % (ulong) ((long) range.to - range.from + 1));
  }
}
