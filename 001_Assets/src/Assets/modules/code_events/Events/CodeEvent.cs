using AdvancedInspector;

namespace Assets.modules.code_events.Events {
  /// <summary>
  /// An action set up in the editor as a hidden component; a script holds an array of them and runs them
  /// all with <see cref="CodeEventExts.invoke(CodeEvent[])"/>.
  /// </summary>
  public abstract class CodeEvent : ComponentMonoBehaviour {
    public static readonly CodeEvent[] empty = new CodeEvent[0];

    public abstract void onEvent();
  }
}
