// Stand-in for UnityEngine.Quaternion: real rotation maths in Unity's conventions
// (left-handed, Euler angles applied Z, then X, then Y, in degrees).
using System;

namespace UnityEngine {
  [Serializable]
  public struct Quaternion {
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    public static Quaternion AngleAxis(float angle, Vector3 axis) {
      var n = axis.normalized;
      var half = angle * Mathf.Deg2Rad * 0.5f;
      var s = Mathf.Sin(half);
      return new Quaternion(n.x * s, n.y * s, n.z * s, Mathf.Cos(half));
    }

    public static Quaternion Euler(float x, float y, float z) =>
      AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

    public Vector3 eulerAngles {
      get {
        // Decomposition of R = Ry * Rx * Rz.
        var m12 = 2 * (y * z - w * x);
        var sinX = Mathf.Clamp(-m12, -1f, 1f);
        float ex, ey, ez;
        ex = (float) Math.Asin(sinX);
        if (Mathf.Abs(sinX) < 0.9999f) {
          ey = Mathf.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
          ez = Mathf.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
        }
        else {
          ey = Mathf.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
          ez = 0;
        }
        return new Vector3(normalizeAngle(ex * Mathf.Rad2Deg), normalizeAngle(ey * Mathf.Rad2Deg), normalizeAngle(ez * Mathf.Rad2Deg));
      }
      set => this = Euler(value);
    }

    static float normalizeAngle(float degrees) {
      var a = Mathf.Repeat(degrees, 360f);
      return a >= 359.9999f ? 0 : a;
    }

    public static Quaternion Inverse(Quaternion q) {
      var n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
      return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
    }

    public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
      var f = forward.normalized;
      // A zero forward gives identity silently in this stub, while Unity also logs that the look
      // rotation viewing vector is zero.
      if (f.sqrMagnitude == 0) return identity;
      var r = Vector3.Cross(upwards, f).normalized;
      if (r.sqrMagnitude == 0) r = Vector3.Cross(Vector3.forward, f).normalized;
      var u = Vector3.Cross(f, r);
      // Columns r, u, f form the rotation matrix.
      float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
      var trace = m00 + m11 + m22;
      if (trace > 0) {
        var s = Mathf.Sqrt(trace + 1) * 2;
        return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
      }
      if (m00 > m11 && m00 > m22) {
        var s = Mathf.Sqrt(1 + m00 - m11 - m22) * 2;
        return new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
      }
      if (m11 > m22) {
        var s = Mathf.Sqrt(1 + m11 - m00 - m22) * 2;
        return new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
      }
      {
        var s = Mathf.Sqrt(1 + m22 - m00 - m11) * 2;
        return new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
      }
    }
    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
      t = Mathf.Clamp01(t);
      var dot = Dot(a, b);
      if (dot < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
      if (dot > 0.9995f) {
        var l = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
        return l.normalized;
      }
      var theta = (float) Math.Acos(dot);
      var sinTheta = Mathf.Sin(theta);
      var wa = Mathf.Sin((1 - t) * theta) / sinTheta;
      var wb = Mathf.Sin(t * theta) / sinTheta;
      return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
    }

    public Quaternion normalized {
      get {
        var n = Mathf.Sqrt(x * x + y * y + z * z + w * w);
        return n < Mathf.Epsilon ? identity : new Quaternion(x / n, y / n, z / n, w / n);
      }
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
      a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
      a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
      a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z
    );

    public static Vector3 operator *(Quaternion q, Vector3 v) {
      var u = new Vector3(q.x, q.y, q.z);
      var t = 2f * Vector3.Cross(u, v);
      return v + q.w * t + Vector3.Cross(u, t);
    }

    public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
    public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
    public override bool Equals(object obj) =>
      obj is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
    public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
    public override string ToString() => $"({x:F5}, {y:F5}, {z:F5}, {w:F5})";
  }
}
