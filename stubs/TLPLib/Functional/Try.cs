// Replacement of the library's Try: the value a computation gave, or the exception it threw.
using System;

namespace com.beltelor.TLPLib.Functional {
  public struct Try<A> {
    readonly A value;
    readonly Exception _exception;

    public Try(A value) {
      this.value = value;
      _exception = null;
    }

    public Try(Exception exception) {
      value = default;
      _exception = exception;
    }

    public Option<Exception> exception => _exception == null ? Option<Exception>.None : F.some(_exception);
  }
}
