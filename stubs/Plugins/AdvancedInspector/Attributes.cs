// Stand-in for the AdvancedInspector plugin: its attributes are plain attributes (they only shape the editor),
// and ComponentMonoBehaviour is the base of the hidden components that CreateDerived fields hold.
using System;
using UnityEngine;

namespace AdvancedInspector {
  public class ComponentMonoBehaviour : MonoBehaviour { }

  public enum HelpType { None, Info, Information = Info, Warning, Error }
  public enum HelpPosition { Before, After, Right = After }
  public enum TextFieldType { Standard, Password, Area, Tag, File, Folder }

  [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
  public class InspectAttribute : Attribute {
    public InspectAttribute() { }
    public InspectAttribute(string methodName) { }
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public class CreateDerivedAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
  public class HelpAttribute : Attribute {
    public HelpAttribute(HelpType type, string message) { }
    public HelpAttribute(HelpType type, HelpPosition position, string message) { }
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public class TextFieldAttribute : Attribute {
    public TextFieldAttribute(TextFieldType type) { }
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public class ReadOnlyAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public class ExpandableAttribute : Attribute {
    public ExpandableAttribute() { }
    public ExpandableAttribute(bool expandable) { }
    public bool AlwaysExpanded { get; set; }
  }
}
