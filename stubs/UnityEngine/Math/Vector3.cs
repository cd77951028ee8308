// Stand-in for UnityEngine.Vector3: real 3D vector maths.
using System;
using System.Globalization;

namespace UnityEngine {
  [Serializable]
  public struct Vector3 : IEquatable<Vector3> {
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public Vector3(float x, float y) : this(x, y, 0) { }

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 down => new Vector3(0, -1, 0);
    public static Vector3 left => new Vector3(-1, 0, 0);
    public static Vector3 right => new Vector3(1, 0, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public static Vector3 back => new Vector3(0, 0, -1);

    public float this[int index] {
      get => index switch { 0 => x, 1 => y, 2 => z, _ => throw new IndexOutOfRangeException("Invalid Vector3 index!") };
      set {
        switch (index) {
          case 0: x = value; break;
          case 1: y = value; break;
          case 2: z = value; break;
          default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
        }
      }
    }

    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => Mathf.Sqrt(sqrMagnitude);
    /// <summary>
    /// Unity's Vector3 also has an instance Normalize(), which this stub lacks, unlike its Vector2.
    /// </summary>
    public Vector3 normalized {
      get { var m = magnitude; return m > 1E-05f ? this / m : zero; }
    }

    /// <summary>
    /// Unity's helpers Angle, Project, ProjectOnPlane, Reflect, ClampMagnitude, Slerp, Min and Max
    /// are not in this stub.
    /// </summary>
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) =>
      new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
      t = Mathf.Clamp01(t);
      return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    /// <summary>A step of a critically damped spring from current to target taking about smoothTime seconds, over
    /// this frame's Time.deltaTime; velocity is the spring's and is kept by the caller. It does not overshoot.</summary>
    public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime) {
      // Only Unity's four-argument form, with no speed cap and Time.deltaTime; the overloads
      // taking maxSpeed and deltaTime are absent here.
      var dt = Time.deltaTime;
      smoothTime = Mathf.Max(0.0001f, smoothTime);
      var omega = 2f / smoothTime;
      var x = omega * dt;
      var decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
      var change = current - target;
      var temp = (currentVelocity + omega * change) * dt;
      currentVelocity = (currentVelocity - omega * temp) * decay;
      var output = target + (change + temp) * decay;
      if (dt > 0 && Dot(target - current, output - target) > 0) {
        output = target;
        currentVelocity = Vector3.zero;
      }
      return output;
    }

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
      var delta = target - current;
      var dist = delta.magnitude;
      if (dist <= maxDistanceDelta || dist == 0f) return target;
      return current + delta / dist * maxDistanceDelta;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public bool Equals(Vector3 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
    public override bool Equals(object obj) => obj is Vector3 other && Equals(other);
    public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
    public override string ToString() =>
      string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
  }
}
