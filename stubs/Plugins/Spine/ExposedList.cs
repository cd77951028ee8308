// Stand-in for the Spine runtime's ExposedList: a list whose backing array (Items) is open to read.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine {
  public class ExposedList<T> : IEnumerable<T> {
    public T[] Items = new T[4];
    public int Count;

    public void Add(T item) {
      if (Count == Items.Length) Array.Resize(ref Items, Items.Length * 2);
      Items[Count++] = item;
    }

    public void AddRange(IEnumerable<T> items) {
      foreach (var item in items) Add(item);
    }

    /// <summary>Empties the list; clearArray also drops the references the backing array still holds.</summary>
    public void Clear(bool clearArray = true) {
      if (clearArray) Array.Clear(Items, 0, Items.Length);
      Count = 0;
    }

    public IEnumerator<T> GetEnumerator() {
      for (var i = 0; i < Count; i++) yield return Items[i];
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
