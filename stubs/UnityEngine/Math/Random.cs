// Stand-in for UnityEngine.Random: seeded pseudo-random numbers with Unity's ranges.
namespace UnityEngine {
  public static class Random {
    static System.Random rng = new System.Random(0);

    public static void InitState(int seed) => rng = new System.Random(seed);

    /// <summary>A float in [0, 1], both ends included.</summary>
    public static float value => (float) (rng.Next(0, 16777217) / 16777216.0);

    /// <summary>Both ends included.</summary>
    public static float Range(float minInclusive, float maxInclusive) =>
      minInclusive + (maxInclusive - minInclusive) * value;

    /// <summary>Max excluded, as in Unity; returns min when the range is empty.</summary>
    public static int Range(int minInclusive, int maxExclusive) =>
      maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);

    /// <summary>A point on the sphere of radius 1, every direction as likely.</summary>
    public static Vector3 onUnitSphere {
      get {
        var z = Range(-1f, 1f);
        var angle = Range(0f, 2 * Mathf.PI);
        var r = Mathf.Sqrt(1 - z * z);
        return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
      }
    }
  }
}
