// Stand-in for Smooth.Foundations' ListPool: lends out cleared lists and takes them back for reuse.
using System.Collections.Generic;
using Smooth.Dispose;

namespace Smooth.Pools {
  public sealed class ListPool<T> {
    public static readonly ListPool<T> Instance = new ListPool<T>();

    readonly Stack<List<T>> free = new Stack<List<T>>();
    ListPool() { }

    /// <summary>An empty list, reused when one was released.</summary>
    public List<T> Borrow() => free.Count > 0 ? free.Pop() : new List<T>();

    public void Release(List<T> list) {
      list.Clear();
      free.Push(list);
    }

    /// <summary>A borrowed list that goes back to the pool when the wrapper is disposed.</summary>
    public Disposable<List<T>> BorrowDisposable() => new Disposable<List<T>>(Borrow(), Release);
  }
}
