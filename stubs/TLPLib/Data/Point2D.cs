// Replacement of the library's Point2D: a point on an integer grid.
using System;

namespace com.beltelor.TLPLib.Data {
  public struct Point2D : IEquatable<Point2D> {
    public readonly int x, y;

    public Point2D(int x, int y) {
      this.x = x;
      this.y = y;
    }

    public Point2D up => new Point2D(x, y + 1);
    public Point2D down => new Point2D(x, y - 1);
    public Point2D left => new Point2D(x - 1, y);
    public Point2D right => new Point2D(x + 1, y);

    public static Point2D operator +(Point2D a, Point2D b) => new Point2D(a.x + b.x, a.y + b.y);

    /// <summary>x, then y.</summary>
    public static readonly ISerializedRW<Point2D> rw =
      SerializedRW.integer.and(SerializedRW.integer, (x, y) => new Point2D(x, y), p => p.x, p => p.y);

    public bool Equals(Point2D other) => x == other.x && y == other.y;
    public override bool Equals(object obj) => obj is Point2D other && Equals(other);
    public override int GetHashCode() => unchecked(x * 397 ^ y);
    public static bool operator ==(Point2D a, Point2D b) => a.Equals(b);
    public static bool operator !=(Point2D a, Point2D b) => !a.Equals(b);
    public override string ToString() => $"({x}, {y})";
  }
}
