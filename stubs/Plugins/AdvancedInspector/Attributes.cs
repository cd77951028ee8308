// Stand-in for the AdvancedInspector plugin: its attributes are plain attributes (they only shape the editor),
// and ComponentMonoBehaviour is the base of the hidden components that CreateDerived fields hold.
using System;
using UnityEngine;

namespace AdvancedInspector {
  public class ComponentMonoBehaviour : MonoBehaviour { }

  public enum HelpType { None, Info, Information = Info, Warning, Error }
  public enum HelpPosition { Before, After, Right = After, In }
  public enum TextFieldType { Standard, Password, Area, Tag, File, Folder }
  /// <summary>The inspector mode in which a field is shown.</summary>
  public enum InspectorLevel { Basic, Advanced, Debug }

  [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
  public class InspectAttribute : Attribute {
    public InspectAttribute() { }
    public InspectAttribute(string methodName) { }
    public InspectAttribute(InspectorLevel level) { }
    public int Priority { get; set; }
  }

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
  public class AdvancedInspectorAttribute : Attribute {
    public AdvancedInspectorAttribute(bool inspectDefaultItems) { }
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
  public class GroupAttribute : Attribute {
    public GroupAttribute(string name) { }
    public string Description { get; set; }
  }

  /// <summary>Places a field on an editor tab, named by a value of any enum.</summary>
  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
  public class TabAttribute : Attribute {
    public TabAttribute(object tab) { }
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public class CollectionAttribute : Attribute {
    public CollectionAttribute() { }
    /// <summary>Items labelled by the named method's strings.</summary>
    public CollectionAttribute(string labelsMethod) { }
    /// <summary>One item for each value of the enum type.</summary>
    public CollectionAttribute(Type enumType) { }
    public bool AlwaysExpanded { get; set; }
  }

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
  public class DisplayAsParentAttribute : Attribute {
    public DisplayAsParentAttribute(bool displayAsParent = true) { }
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public class DontAllowSceneObjectAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public class CreateDerivedAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
  public class HelpAttribute : Attribute {
    public HelpAttribute(HelpType type, string message) { }
    public HelpAttribute(HelpType type, HelpPosition position, string message) { }
    /// <summary>The help comes from the named method of the inspected object, which gives a HelpItem (null: none).</summary>
    public HelpAttribute(string methodName) { }
    public HelpPosition Position { get; set; }
  }

  /// <summary>A help box a method gives to a Help attribute.</summary>
  public class HelpItem {
    public readonly HelpType type;
    public readonly string message;

    public HelpItem(HelpType type, string message) {
      this.type = type;
      this.message = message;
    }
  }

  /// <summary>Shows an enum field as a list of values, or as flags to tick when masked.</summary>
  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public class EnumAttribute : Attribute {
    public EnumAttribute(bool masked) { }
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public class TextFieldAttribute : Attribute {
    public TextFieldAttribute(TextFieldType type) { }
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public class ReadOnlyAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
  public class ExpandableAttribute : Attribute {
    public ExpandableAttribute() { }
    public ExpandableAttribute(bool expandable) { }
    public ExpandableAttribute(bool expandable, bool expanded) { AlwaysExpanded = expanded; }
    public bool AlwaysExpanded { get; set; }
  }
}
