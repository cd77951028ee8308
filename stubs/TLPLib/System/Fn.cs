// Replacement of the library's function delegates, which it declares in the System namespace.
namespace System {
  public delegate R Fn<out R>();
}
