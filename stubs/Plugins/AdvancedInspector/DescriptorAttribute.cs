// Stand-in for AdvancedInspector's Descriptor attribute: the name the inspector shows for a field.
using System;

namespace AdvancedInspector {
  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public class DescriptorAttribute : Attribute {
    public string Name { get; set; }
  }
}
