using System;

namespace Assets.modules.screen_controller {
  /// <summary>A screen that the history holds; it is disposed when it leaves the history.</summary>
  public interface IUsableScreen : IScreen, IDisposable { }
}
