// Replacement of the framework's UnityLayer: a physics layer by its index, castable to the index, with its mask.
using System;

namespace com.beltelor.LORVARELGame.Data {
  [Serializable]
  public struct UnityLayer : IEquatable<UnityLayer> {
    public readonly string name;
    public readonly int index;

    public UnityLayer(string name, int index) {
      this.name = name;
      this.index = index;
    }

    public int mask => 1 << index;

    public static explicit operator int(UnityLayer layer) => layer.index;

    public bool Equals(UnityLayer other) => index == other.index;
    public override bool Equals(object obj) => obj is UnityLayer other && Equals(other);
    public override int GetHashCode() => index;
    public override string ToString() => $"{nameof(UnityLayer)}({name}, {index})";
  }
}
