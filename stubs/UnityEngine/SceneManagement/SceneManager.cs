// Stand-in for UnityEngine.SceneManagement.SceneManager: one scene is loaded and active; objects kept with
// DontDestroyOnLoad are in the "DontDestroyOnLoad" scene, as in Unity.
namespace UnityEngine.SceneManagement {
  public static class SceneManager {
    static readonly Scene active = new Scene(1, "");
    internal static readonly Scene dontDestroyOnLoad = new Scene(-1, "DontDestroyOnLoad");

    public static Scene GetActiveScene() => active;

    /// <summary>Moves a root object (and its children) into the scene.</summary>
    public static void MoveGameObjectToScene(GameObject go, Scene scene) {
      if (go.transform.parent != null) {
        Debug.LogError("Gameobject is not a root in a scene");
        return;
      }
      go.dontDestroyOnLoad = false;
      go.ownScene = scene;
    }
  }
}
