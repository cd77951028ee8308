// Replacement of the library's Option: a value that is there (Some) or not (None).
using System;
using System.Collections;
using System.Collections.Generic;

namespace com.beltelor.TLPLib.Functional {
  /// <summary>An untyped None (<c>F.none_</c>) that turns into any Option.</summary>
  public struct None { }

  [Serializable]
  public struct Option<A> : IEquatable<Option<A>>, IEnumerable<A> {
    public static Option<A> None => default;

    readonly A value;
    public readonly bool isSome;

    public Option(A value) {
      this.value = value;
      isSome = true;
    }

    public bool isNone => !isSome;
    public Option<A> none => None;

    public A get => isSome ? value : throw new InvalidOperationException("#get on None!");
    public A __unsafeGetValue => value;

    public bool valueOut(out A a) {
      a = value;
      return isSome;
    }

    public A getOrElse(A orElse) => isSome ? value : orElse;
    public A getOrElse(Func<A> orElse) => isSome ? value : orElse();
    public A getOrThrow(Func<Exception> error) => isSome ? value : throw error();
    /// <summary>The value; on None, an error with the message.</summary>
    public A getOrThrow(string message) => isSome ? value : throw new InvalidOperationException(message);
    /// <summary>Runs the action on the value, if there is one.</summary>
    public void each(Action<A> action) => forEach(action);
    public Option<A> orElse(Func<Option<A>> other) => isSome ? this : other();
    public Option<A> or(Option<A> other) => isSome ? this : other;

    public Option<B> map<B>(Func<A, B> f) => isSome ? new Option<B>(f(value)) : Option<B>.None;
    public Option<B> flatMap<B>(Func<A, Option<B>> f) => isSome ? f(value) : Option<B>.None;
    public Option<A> filter(Func<A, bool> predicate) => isSome && predicate(value) ? this : None;
    /// <summary>This option when <paramref name="keep"/> holds, else None.</summary>
    public Option<A> filter(bool keep) => keep ? this : None;
    public bool exists(Func<A, bool> predicate) => isSome && predicate(value);
    public bool exists(A a) => contains(a);
    public Option<Tpl<A, B>> zip<B>(Option<B> other) =>
      isSome && other.isSome ? new Option<Tpl<A, B>>(F.t(value, other.value)) : Option<Tpl<A, B>>.None;
    /// <summary>Both values combined, when both are there.</summary>
    public Option<C> zip<B, C>(Option<B> other, Func<A, B, C> combine) =>
      isSome && other.isSome ? new Option<C>(combine(value, other.value)) : Option<C>.None;
    /// <summary>Runs the action on the value, if there is one; gives this option on.</summary>
    public Option<A> tap(Action<A> action) {
      if (isSome) action(value);
      return this;
    }
    public bool contains(A a) => isSome && EqualityComparer<A>.Default.Equals(value, a);
    public B fold<B>(B ifEmpty, Func<A, B> ifNonEmpty) => isSome ? ifNonEmpty(value) : ifEmpty;
    public B fold<B>(Func<B> ifEmpty, Func<A, B> ifNonEmpty) => isSome ? ifNonEmpty(value) : ifEmpty();
    public void forEach(Action<A> action) { if (isSome) action(value); }
    public void forSideEffects(Action<A> action) => forEach(action);
    /// <summary>The value as a sequence of none or one.</summary>
    public IEnumerable<A> asEnum() => this;

    // LINQ query syntax over options
    public Option<B> Select<B>(Func<A, B> f) => map(f);
    public Option<C> SelectMany<B, C>(Func<A, Option<B>> f, Func<A, B, C> result) {
      if (!isSome) return Option<C>.None;
      var a = value;
      return f(a).map(b => result(a, b));
    }

    public void voidFold(Action ifEmpty, Action<A> ifNonEmpty) {
      if (isSome) ifNonEmpty(value);
      else ifEmpty();
    }

    /// <summary>Right with the value, or Left made by the function when there is none.</summary>
    public Either<L, A> toRight<L>(Func<L> left) => isSome ? new Either<L, A>(value) : new Either<L, A>(left());
    /// <summary>Left with the value, or Right made by the function when there is none.</summary>
    public Either<A, R> toLeft<R>(Func<R> right) => isSome ? new Either<A, R>(value) : new Either<A, R>(right());

    public static implicit operator Option<A>(None _) => None;

    /// <summary>With true/false, `a || b` is a when it is Some, else b.</summary>
    public static Option<A> operator |(Option<A> a, Option<A> b) => a.or(b);
    public static bool operator true(Option<A> a) => a.isSome;
    public static bool operator false(Option<A> a) => a.isNone;
    /// <summary>Both values joined when both are there, else the one that is; None when neither is.</summary>
    public Option<A> join(Option<A> other, Func<A, A, A> joiner) =>
      isSome ? (other.isSome ? new Option<A>(joiner(value, other.value)) : this) : other;

    public IEnumerator<A> GetEnumerator() {
      if (isSome) yield return value;
    }
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public bool Equals(Option<A> other) =>
      isSome == other.isSome && (!isSome || EqualityComparer<A>.Default.Equals(value, other.value));
    public override bool Equals(object obj) => obj is Option<A> other && Equals(other);
    public override int GetHashCode() => isSome ? EqualityComparer<A>.Default.GetHashCode(value) : 0;
    public static bool operator ==(Option<A> a, Option<A> b) => a.Equals(b);
    public static bool operator !=(Option<A> a, Option<A> b) => !a.Equals(b);
    public override string ToString() => isSome ? $"Some({value})" : "None";
  }
}

namespace com.beltelor.TLPLib.Functional {
  /// <summary>Constructors of Option by name.</summary>
  public static class Option {
    public static Option<A> Some<A>(A a) => new Option<A>(a);
    public static A getOrElse<A>(Option<A> opt, A orElse) => opt.getOrElse(orElse);
    public static Option<A> flatten<A>(this Option<Option<A>> opt) => opt.flatMap(a => a);
  }
}
