// Stand-in for UnityEngine.HideFlags: kept on an object; nothing is shown or saved anyway.
namespace UnityEngine {
  public enum HideFlags {
    None,
    HideAndDontSave
  }
}
