// Stand-in for UnityEngine.UI.InputField: the text typed into it and the graphic shown while it is empty.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
  public class InputField : UIBehaviour {
    [SerializeField] Graphic m_Placeholder;
    [SerializeField] string m_Text = "";

    public Graphic placeholder { get => m_Placeholder; set => m_Placeholder = value; }
    public string text { get => m_Text; set => m_Text = value ?? ""; }
  }
}
