// Stand-in for UnityEngine.Keyframe: a point of an AnimationCurve with its tangents.
namespace UnityEngine {
  public struct Keyframe {
    public float time, value, inTangent, outTangent;

    public Keyframe(float time, float value) : this(time, value, 0, 0) { }
    public Keyframe(float time, float value, float inTangent, float outTangent) {
      this.time = time;
      this.value = value;
      this.inTangent = inTangent;
      this.outTangent = outTangent;
    }
  }
}
