// Stand-in for UnityEngine.AsyncOperation: the stand-in loads and unloads scenes and resources at once, so an
// operation is done when it is returned.
namespace UnityEngine {
  public class AsyncOperation : YieldInstruction {
    public bool isDone => true;
    public float progress => 1f;
  }
}
