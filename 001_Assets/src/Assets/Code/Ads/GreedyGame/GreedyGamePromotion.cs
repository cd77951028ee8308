namespace Assets.Code.Ads.GreedyGame {
  /// <summary>
  /// A GreedyGame promotion: a campaign shown inside the game (branded billboards and coins, a video behind the
  /// offerwall button). The game runs one only when its start is given one (<see cref="Init"/>); the files built so
  /// far only pass it along, so it holds nothing yet.
  /// </summary>
  public partial class GreedyGamePromotion {
    public partial class Init { }
  }
}
