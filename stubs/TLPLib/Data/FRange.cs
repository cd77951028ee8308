// Replacement of the library's FRange: a range of floats, from and to, set in the inspector.
using System;
using UnityEngine;

namespace com.beltelor.TLPLib.Data {
  [Serializable]
  public struct FRange {
    [SerializeField] float _from, _to;

    public FRange(float from, float to) {
      _from = from;
      _to = to;
    }

    public float from => _from;
    public float to => _to;

    public override string ToString() => $"({_from} to {_to})";
  }
}
