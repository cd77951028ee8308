// Replacement of the framework's IImmediateConfig: a game config that is there at start, before anything is fetched.
namespace com.beltelor.LORVARELGame.Init {
  public interface IImmediateConfig { }
}
