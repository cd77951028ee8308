// Stand-ins for the engine's script attributes: plain attributes the serializer and the editor read.
using System;

namespace UnityEngine {
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class SerializeField : Attribute { }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class HideInInspector : Attribute { }

  /// <summary>AddComponent adds the required components first, as the engine does.</summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class RequireComponent : Attribute {
    public Type m_Type0, m_Type1, m_Type2;
    public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
    public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
      : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class AddComponentMenu : Attribute {
    /// <summary>
    /// The menu name is dropped here, while Unity keeps it in the attribute's componentMenu
    /// property.
    /// </summary>
    public AddComponentMenu(string menuName) { }
  }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class RangeAttribute : PropertyAttribute {
    public readonly float min, max;
    public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
  }

  public abstract class PropertyAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Field)]
  public class TooltipAttribute : PropertyAttribute {
    /// <summary>
    /// The text is dropped here, while Unity keeps it in the attribute's public tooltip field.
    /// </summary>
    public TooltipAttribute(string tooltip) { }
  }

  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
  public class HeaderAttribute : PropertyAttribute {
    /// <summary>
    /// The text is dropped here, while Unity keeps it in the attribute's public header field.
    /// </summary>
    public HeaderAttribute(string header) { }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CreateAssetMenuAttribute : Attribute {
    public string menuName { get; set; }
    public string fileName { get; set; }
    public int order { get; set; }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class ExecuteInEditMode : Attribute { }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class SelectionBaseAttribute : Attribute { }
}

namespace UnityEngine.Serialization {
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
  public class FormerlySerializedAsAttribute : Attribute {
    public FormerlySerializedAsAttribute(string oldName) { oldName_ = oldName; }
    readonly string oldName_;
    public string oldName => oldName_;
  }
}
