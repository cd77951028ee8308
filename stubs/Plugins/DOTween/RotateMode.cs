// Stand-in for DOTween's RotateMode: rotations take the shortest way.
namespace DG.Tweening {
  public enum RotateMode { Fast }
}
