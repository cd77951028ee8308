// Replacement of the library's validation attribute: marks a serialized field whose value must differ from the same
// field's value on every other object of its category (the editor's validator reads it; it changes nothing at run time).
using System;

namespace com.beltelor.TLPLib.validations {
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class UniqueValueAttribute : Attribute {
    public readonly string category;
    public UniqueValueAttribute(string category) { this.category = category; }
  }
}
