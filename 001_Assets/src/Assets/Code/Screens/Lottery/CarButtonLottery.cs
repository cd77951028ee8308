namespace Assets.Code.Screens.Lottery {
  /// <summary>The car a lottery box gave, shown where the box was.</summary>
  public class CarButtonLottery : CarSpritesDisplay { }
}
