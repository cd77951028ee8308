// Stand-in for DOTween's LoopType: a new loop starts over, or runs back (Yoyo).
namespace DG.Tweening {
  public enum LoopType { Restart, Yoyo }
}
