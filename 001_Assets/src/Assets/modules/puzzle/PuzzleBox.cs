using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.modules.puzzle {
  /// <summary>
  /// One jigsaw puzzle: its picture and how many parts across and up it is cut into. A set seed cuts the parts
  /// the same way every time; without one they are cut anew each time the puzzle is solved.
  /// </summary>
  [CreateAssetMenu(menuName = "Game/Puzzle Box")]
  public class PuzzleBox : ScriptableObject {
    [SerializeField, NotNull] Texture _texture;
    [SerializeField] int _puzzleColumnCount = 4, _puzzleRowCount = 3;
    [SerializeField, NotNull] UnityOptionUInt _seed = new UnityOptionUInt();

    public Texture texture => _texture;
    public int puzzleColumnCount => _puzzleColumnCount;
    public int puzzleRowCount => _puzzleRowCount;
    public Option<uint> seed => _seed.value;
  }
}
