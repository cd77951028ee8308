using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Logger;

namespace Assets.modules.screen_controller {
  /// <summary>A scene that belongs to a screen: hidden while a screen of another scene is shown over it.</summary>
  public interface IScreenAssociatedScene {
    RuntimeSceneRef sceneRef { get; }
    void hide(ILog log);
    void unhide(ILog log);
  }
}
