using UnityEngine;

namespace Assets.modules.camera_chase {
  /// <summary>An offset the camera moves to from the car, smoothly over about <see cref="duration"/> seconds.</summary>
  public struct CameraOffsetData {
    public readonly Vector3 offset;
    public readonly float duration;

    public CameraOffsetData(Vector3 offset, float duration) {
      this.offset = offset;
      this.duration = duration;
    }

    public override string ToString() => $"CameraOffsetData(offset: {offset}, duration: {duration})";
  }
}
