// Replacement of the library's IllegalStateException: thrown where the code reaches a state it rules out.
using System;

namespace com.beltelor.TLPLib {
  public class IllegalStateException : Exception {
    public IllegalStateException(string message) : base(message) { }
  }
}
