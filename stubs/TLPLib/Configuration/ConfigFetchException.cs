// Replacement of the library's ConfigFetchException: thrown by IConfig.get when a value can not be read.
using System;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Configuration {
  public class ConfigFetchException : Exception {
    public readonly ErrorMsg error;
    public ConfigFetchException(ErrorMsg error) : base(error.s) { this.error = error; }
  }
}
