// Replacement of the library's ConfigExts: parsers made from other parsers.
using System;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Configuration {
  public static class ConfigExts {
    public static Config.Parser<From, B> map<From, A, B>(this Config.Parser<From, A> p, Func<string, A, B> f) =>
      (path, v) => p(path, v).mapRight(a => f(path, a));

    public static Config.Parser<From, B> map<From, A, B>(this Config.Parser<From, A> p, Func<A, B> f) =>
      (path, v) => p(path, v).mapRight(f);

    /// <summary>The parsed value turned into another, or an error naming the value when that gives None.</summary>
    public static Config.Parser<From, B> flatMap<From, A, B>(this Config.Parser<From, A> p, Func<string, A, Option<B>> f) =>
      (path, v) => p(path, v).flatMapRight(a =>
        f(path, a).toRight(() => new ErrorMsg($"{path}: can't parse {Config.show(a)}"))
      );

    public static Config.Parser<From, B> flatMap<From, A, B>(this Config.Parser<From, A> p, Func<A, Option<B>> f) =>
      p.flatMap((_, a) => f(a));

    /// <summary>The parsed value turned into another by a function that may throw: a thrown error is the parse error.</summary>
    public static Config.Parser<From, B> flatMapTry<From, A, B>(this Config.Parser<From, A> p, Func<string, A, B> f) =>
      (path, v) => p(path, v).flatMapRight(a => {
        try {
          return Either<ErrorMsg, B>.Right(f(path, a));
        }
        catch (ConfigFetchException e) {
          return Either<ErrorMsg, B>.Left(e.error);
        }
        catch (Exception e) {
          return Either<ErrorMsg, B>.Left(new ErrorMsg($"{path}: {e.Message}"));
        }
      });

    /// <summary>The parsed value read again by a second parser.</summary>
    public static Config.Parser<From, C> flatMapParser<From, B, C>(this Config.Parser<From, B> p, Config.Parser<B, C> next) =>
      (path, v) => p(path, v).flatMapRight(b => next(path, b));

    public static Config.Parser<object, Option<A>> opt<A>(this Config.Parser<object, A> p) => Config.opt(p);
  }
}
