// Replacement of the library's UniqueGuid validation attribute: marks a serialized guid that must be unique
// among the project's assets (checked by the editor, nothing at run time).
using System;

namespace com.beltelor.TLPLib.validations {
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class UniqueGuidAttribute : Attribute { }
}
