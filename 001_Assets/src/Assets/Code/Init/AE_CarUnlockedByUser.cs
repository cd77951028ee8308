using com.beltelor.TLPLib.Data;

namespace Assets.Code.Init {
  /// <summary>The player unlocked (or declined to unlock) the next car before its timer ran out.</summary>
  public class AE_CarUnlockedByUser : AE_UnlockedByUser {
    public AE_CarUnlockedByUser(bool success, Duration timeRemaining, int price, Method method, string carId)
      : base(success, timeRemaining, price, method, carId) { }

    public override string eventName => "car_unlocked_by_user";
  }
}
