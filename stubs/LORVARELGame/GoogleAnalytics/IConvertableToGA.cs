// Replacement of the maker's IConvertableToGA: an analytics event that Google Analytics gets too.
namespace com.beltelor.GoogleAnalytics {
  public interface IConvertableToGA { }
}
