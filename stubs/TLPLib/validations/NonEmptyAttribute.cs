// Replacement of the library's validation attribute: marks a serialized field that must not be empty (the editor's
// validator reads it; it changes nothing at run time).
using System;

namespace com.beltelor.TLPLib.validations {
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class NonEmptyAttribute : Attribute { }
}
