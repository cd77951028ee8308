namespace Assets.Code.Cars.events {
  /// <summary>A component on the car that is told when the car revives.</summary>
  public interface IOnCarRevive {
    void onRevive();
  }
}
