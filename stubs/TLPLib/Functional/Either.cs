// Replacement of the library's Either: a value that is one of two kinds, Left (often an error) or Right.
using System;
using System.Collections.Generic;

namespace com.beltelor.TLPLib.Functional {
  [Serializable]
  public struct Either<A, B> : IEquatable<Either<A, B>> {
    readonly A _left;
    readonly B _right;
    public readonly bool isLeft;

    public Either(A left) {
      _left = left;
      _right = default;
      isLeft = true;
    }

    public Either(B right) {
      _left = default;
      _right = right;
      isLeft = false;
    }

    public static Either<A, B> Left(A a) => new Either<A, B>(a);
    public static Either<A, B> Right(B b) => new Either<A, B>(b);
    public static Either<A, B> left(A a) => new Either<A, B>(a);
    public static Either<A, B> right(B b) => new Either<A, B>(b);

    public bool isRight => !isLeft;
    public Option<A> leftValue => isLeft ? F.some(_left) : Option<A>.None;
    public Option<B> rightValue => isLeft ? Option<B>.None : F.some(_right);
    public A __unsafeGetLeft => _left;
    public B __unsafeGetRight => _right;

    public bool leftValueOut(out A a) {
      a = _left;
      return isLeft;
    }

    public bool rightValueOut(out B b) {
      b = _right;
      return !isLeft;
    }

    public C fold<C>(Func<A, C> onLeft, Func<B, C> onRight) => isLeft ? onLeft(_left) : onRight(_right);

    public void voidFold(Action<A> onLeft, Action<B> onRight) {
      if (isLeft) onLeft(_left);
      else onRight(_right);
    }

    /// <summary>The left or the right value mapped by its own function.</summary>
    public Either<C, D> map<C, D>(Func<A, C> onLeft, Func<B, D> onRight) =>
      isLeft ? new Either<C, D>(onLeft(_left)) : new Either<C, D>(onRight(_right));

    public Either<A, C> mapRight<C>(Func<B, C> f) =>
      isLeft ? new Either<A, C>(_left) : new Either<A, C>(f(_right));
    public Either<A, C> flatMapRight<C>(Func<B, Either<A, C>> f) => isLeft ? new Either<A, C>(_left) : f(_right);

    public bool Equals(Either<A, B> other) =>
      isLeft == other.isLeft && (isLeft
        ? EqualityComparer<A>.Default.Equals(_left, other._left)
        : EqualityComparer<B>.Default.Equals(_right, other._right));
    public override bool Equals(object obj) => obj is Either<A, B> other && Equals(other);
    public override int GetHashCode() =>
      isLeft ? EqualityComparer<A>.Default.GetHashCode(_left) : ~EqualityComparer<B>.Default.GetHashCode(_right);
    public static implicit operator Either<A, B>(A left) => new Either<A, B>(left);
    public static implicit operator Either<A, B>(B right) => new Either<A, B>(right);
    public static bool operator ==(Either<A, B> a, Either<A, B> b) => a.Equals(b);
    public static bool operator !=(Either<A, B> a, Either<A, B> b) => !a.Equals(b);
    public override string ToString() => isLeft ? $"Left({_left})" : $"Right({_right})";
  }
}
