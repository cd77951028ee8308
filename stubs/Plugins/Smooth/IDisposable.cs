// Stand-in for Smooth.Foundations' IDisposable<T>: a value with its own way of being given back.
namespace Smooth.Dispose {
  public interface IDisposable<out T> : System.IDisposable {
    T value { get; }
  }
}
