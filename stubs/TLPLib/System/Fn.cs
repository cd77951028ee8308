// Replacement of the library's Fn delegates (in the System namespace, as the library declares them).
namespace System {
  public delegate A Fn<out A>();
}
