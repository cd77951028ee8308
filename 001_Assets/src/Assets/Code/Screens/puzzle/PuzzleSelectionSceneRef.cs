/*
 * A serializable scene reference typed by its puzzle selection binding component.
 */
using System;
using com.beltelor.TLPLib.Data;

namespace Assets.Code.Screens.puzzle {
  [Serializable]
  public class PuzzleSelectionSceneRef : RuntimeSceneRefWithComponent<PuzzleSelectionScreenBinding> { }
}
