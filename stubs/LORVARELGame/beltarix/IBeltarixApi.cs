// Replacement of the framework's IBeltarixApi: the maker's own ad service, which serves the game's ads instead of
// LORVARELAds in builds with that part. The files built so far only pass it along.
namespace com.beltelor.LORVARELGame.beltarix {
  public interface IBeltarixApi { }
}
