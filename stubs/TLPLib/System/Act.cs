// Replacement of the library's action delegates, which it declares in the System namespace.
namespace System {
  public delegate void Act<in A>(A a);
  public delegate void Act<in A, in B>(A a, B b);
}
