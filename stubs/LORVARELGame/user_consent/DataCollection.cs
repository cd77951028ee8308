// Replacement of the framework's answer to the data-collection consent question; only a "yes" allows collecting data
// (for ads: personalized ads).
namespace com.beltelor.LORVARELGame.user_consent {
  public enum DataCollection { NotAsked, Allowed, Denied }

  public static class DataCollectionExts {
    public static bool allowed(this DataCollection dataCollection) => dataCollection == DataCollection.Allowed;
  }
}
