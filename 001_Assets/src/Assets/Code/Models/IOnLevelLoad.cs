namespace Assets.Code.Models {
  /// <summary>A component on a world's binding that is run when a level of that world has loaded.</summary>
  public interface IOnLevelLoad {
    void run();
  }
}
