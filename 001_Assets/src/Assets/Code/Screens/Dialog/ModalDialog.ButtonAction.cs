namespace Assets.Code.Screens.Dialog {
  public partial class ModalDialog {
    /// <summary>What a dialog button does when clicked; the dialog closes after it
    /// (<see cref="BA_NoOp"/>: nothing else, <see cref="BA_Code"/>: runs its code first).</summary>
    public abstract class ButtonAction {
    }
  }
}
