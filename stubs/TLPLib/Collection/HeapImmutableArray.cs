// Replacement of the library's HeapImmutableArray: an ImmutableArray kept on the heap (a class), so that it is
// passed around by reference.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace com.beltelor.TLPLib.Collection {
  public sealed class HeapImmutableArray<A> : IReadOnlyList<A> {
    public readonly ImmutableArray<A> array;

    public HeapImmutableArray(ImmutableArray<A> array) { this.array = array; }

    public int Count => array.Length;
    public A this[int index] => array[index];
    public IEnumerator<A> GetEnumerator() => ((IEnumerable<A>) array).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public override string ToString() => $"{nameof(HeapImmutableArray<A>)}({string.Join(", ", array)})";
  }

  public static class HeapImmutableArrayExts {
    public static HeapImmutableArray<A> toHeap<A>(this ImmutableArray<A> array) => new HeapImmutableArray<A>(array);
  }
}
