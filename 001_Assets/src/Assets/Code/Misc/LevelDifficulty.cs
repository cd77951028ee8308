/*
 * Keeps a player-advantage counter between 0 and a cap. The struct holds the cap and a Ref to a
 * PlayerAdvantage, and its methods move that value down or up by one. Both fields are readonly, so
 * every change goes through the Ref's value rather than this struct's own fields.
 */
using System;
using com.beltelor.TLPLib.Data;

namespace Assets.Code.Models {
  public struct LevelDifficulty {
    public struct PlayerAdvantage : IEquatable<PlayerAdvantage> {
      public readonly uint value;

      public PlayerAdvantage(uint value) { this.value = value; }
      public override string ToString() { return $"PlayerAdvantage(value: {value})"; }

      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          // Starting from 0, the hash is simply (int)value; in this unchecked block, values above
          // int.MaxValue wrap to negative numbers.
          hashCode = (hashCode * 397) ^ (int) value;
          return hashCode;
        }
      }

      public bool Equals(PlayerAdvantage other) { return value == other.value; }

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is PlayerAdvantage && Equals((PlayerAdvantage) obj);
      }

      public static bool operator ==(PlayerAdvantage left, PlayerAdvantage right) { return left.Equals(right); }

      public static bool operator !=(PlayerAdvantage left, PlayerAdvantage right) { return !left.Equals(right); }
    }

    readonly uint _advantageCap;
    readonly Ref<PlayerAdvantage> _playerAdvantage;

    public LevelDifficulty(uint advantageCap, Ref<PlayerAdvantage> playerAdvantage) {
      _advantageCap = advantageCap;
      _playerAdvantage = playerAdvantage;
    }

    public void decreasePlayerAdvantage() {
      // The != 0 guard keeps the uint from wrapping below zero, so an advantage already at 0 stays
      // 0.
      if (_playerAdvantage.value.value != 0) _playerAdvantage.value = new PlayerAdvantage(_playerAdvantage.value.value - 1);
    }

    public void increasePlayerAdvantage() {
      // At the cap nothing changes: with a cap of 3, a value of 3 stays 3.
      if (_playerAdvantage.value.value < _advantageCap) _playerAdvantage.value = new PlayerAdvantage(_playerAdvantage.value.value + 1);
    }
  }
}
