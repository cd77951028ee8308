// Replacement of the framework's InitStageName: the stages of the game's start that are reported.
namespace com.beltelor.LORVARELGame.Init {
  public enum InitStageName { InitLORVARELGame, ModelsInit, LORVARELAdsInit }
}
