// Replacement of the library's URange: a range of unsigned whole numbers, from and to (both included), set in the
// inspector.
using System;
using UnityEngine;

namespace com.beltelor.TLPLib.Data {
  [Serializable]
  public struct URange {
    [SerializeField] uint _from, _to;

    public URange(uint from, uint to) {
      _from = from;
      _to = to;
    }

    public uint from => _from;
    public uint to => _to;

    /// <summary>A number of the range, drawn from the engine's random numbers.</summary>
    public uint random => (uint) UnityEngine.Random.Range((int) _from, (int) _to + 1);

    public override string ToString() => $"({_from} to {_to})";
  }
}
