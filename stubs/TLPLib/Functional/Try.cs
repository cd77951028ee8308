// Replacement of the library's Try: the value a computation gave, or the exception it threw.
using System;

namespace com.beltelor.TLPLib.Functional {
  public struct Try<A> {
    readonly A _value;
    readonly Exception _exception;

    public Try(A value) {
      _value = value;
      _exception = null;
    }

    public Try(Exception exception) {
      _value = default;
      _exception = exception;
    }

    public Option<A> value => _exception == null ? F.some(_value) : Option<A>.None;
    public Option<Exception> exception => _exception == null ? Option<Exception>.None : F.some(_exception);

    public bool exceptionOut(out Exception exception) {
      exception = _exception;
      return _exception != null;
    }
  }
}
