// Replacement of the library's function delegates, which it declares in the System namespace.
namespace System {
  public delegate R Fn<out R>();
  public delegate R Fn<in A, out R>(A a);
  public delegate R Fn<in A, in B, out R>(A a, B b);
}
