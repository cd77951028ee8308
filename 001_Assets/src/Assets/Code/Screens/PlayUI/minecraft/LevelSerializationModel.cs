/*
 * Pairs a LevelSerialization with an optional saved level and gives the pair value equality and
 * hashing.
 */
using System;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Screens.PlayUI.minecraft {
  public struct LevelSerializationModel : IEquatable<LevelSerializationModel> {
    public readonly LevelSerialization serialization;
    public readonly Option<SavedLevel> level;

    public LevelSerializationModel(LevelSerialization serialization, Option<SavedLevel> level) {
      this.serialization = serialization;
      this.level = level;
    }

    public override string ToString() => $"{nameof(LevelSerializationModel)}(serialization: {serialization}, level: {level})";

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        // The multiplier 397 mixes the two field hashes, and unchecked lets any overflow wrap
        // instead of throwing.
        hashCode = (hashCode * 397) ^ serialization.GetHashCode();
        hashCode = (hashCode * 397) ^ level.GetHashCode();
        return hashCode;
      }
    }

    /// <summary>
    /// LevelSerialization does not override Equals, so it is compared by the default struct rule,
    /// field by field.
    /// </summary>
    public bool Equals(LevelSerializationModel other) => 
      serialization.Equals(other.serialization) && 
      level.Equals(other.level);

    public override bool Equals(object obj) => 
      obj is LevelSerializationModel model && Equals(model);

    public static bool operator ==(LevelSerializationModel left, LevelSerializationModel right) => left.Equals(right);

    public static bool operator !=(LevelSerializationModel left, LevelSerializationModel right) => !left.Equals(right);
  }
}
