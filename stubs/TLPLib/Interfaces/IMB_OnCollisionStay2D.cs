// Replacement of the library's engine message interface for OnCollisionStay2D.
using UnityEngine;

namespace com.beltelor.TLPLib.Components.Interfaces {
  public interface IMB_OnCollisionStay2D { void OnCollisionStay2D(Collision2D collision); }
}
