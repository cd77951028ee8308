/*
 * Describes a rectangular play area in grid coordinates, built as the bounding box of a list of
 * positioned blocks and queried for whether a point lies strictly within it. It is an immutable
 * value type with field-wise equality, so two zones with the same corners compare and hash alike.
 */
using System;
using System.Collections.Immutable;
using com.beltelor.TLPLib.Data;

namespace Code.Blocks {
  public struct MinecraftPlayZone : IEquatable<MinecraftPlayZone> {
    public readonly Point2D bottomLeftCorner;
    public readonly Point2D topRightCorner;

    /// <summary>
    /// Bounds are exclusive: for corners (0,0) and (4,4), (1,3) is inside but (0,2) and (4,1) are
    /// not, so the blocks that defined the box fall outside it.
    /// </summary>
    public bool insideZone(Point2D pos) {
      return pos.x > bottomLeftCorner.x && pos.x < topRightCorner.x
        && pos.y > bottomLeftCorner.y && pos.y < topRightCorner.y;
    }

    /// <summary>
    /// With an empty list the corners stay at int.MaxValue and int.MinValue, so insideZone rejects
    /// every point.
    /// </summary>
    public static MinecraftPlayZone createZone(ImmutableList<MinecraftBlockWithPosition> blocks) {
      var minX = int.MaxValue;
      var minY = int.MaxValue;
      var maxX = int.MinValue;
      var maxY = int.MinValue;

      foreach (var mb in blocks) {
        if (mb.position.x < minX) minX = mb.position.x;
        if (mb.position.y < minY) minY = mb.position.y;
        if (mb.position.x > maxX) maxX = mb.position.x;
        if (mb.position.y > maxY) maxY = mb.position.y;
      }

      return new MinecraftPlayZone(new Point2D(minX, minY), new Point2D(maxX, maxY));
    }

    public MinecraftPlayZone(Point2D bottomLeftCorner, Point2D topRightCorner) {
      this.bottomLeftCorner = bottomLeftCorner;
      this.topRightCorner = topRightCorner;
    }

    public override string ToString() =>
      $"{nameof(MinecraftPlayZone)}(bottomLeftCorner: {bottomLeftCorner}, topRightCorner: {topRightCorner})";

    public override int GetHashCode() {
      var hash = 0;
      hash = hash * 397 ^ bottomLeftCorner.GetHashCode();
      hash = hash * 397 ^ topRightCorner.GetHashCode();
      return hash;
    }

    public bool Equals(MinecraftPlayZone other) =>
      bottomLeftCorner.Equals(other.bottomLeftCorner) && topRightCorner.Equals(other.topRightCorner);

    public override bool Equals(object obj) {
      if (obj == null) return false;
      return obj is MinecraftPlayZone && Equals((MinecraftPlayZone) obj);
    }

    public static bool operator ==(MinecraftPlayZone left, MinecraftPlayZone right) => left.Equals(right);
    public static bool operator !=(MinecraftPlayZone left, MinecraftPlayZone right) => !left.Equals(right);
  }
}
