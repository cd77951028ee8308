// Replacement of the framework's Gender: the player's gender, as ad targeting takes it.
namespace com.beltelor.LORVARELGame.AdNetworks {
  public enum Gender { Male, Female }
}
