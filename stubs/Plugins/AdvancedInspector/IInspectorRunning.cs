// Stand-in for AdvancedInspector's IInspectorRunning: a script that draws its own header and footer in the editor's
// inspector; there is no editor here, so nothing calls them.
namespace AdvancedInspector {
  public interface IInspectorRunning {
    void OnHeaderGUI();
    void OnFooterGUI();
  }
}
