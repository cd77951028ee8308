// Stand-in for AdvancedInspector's Description: the label the inspector shows for a member or a choice.
namespace AdvancedInspector {
  public class Description {
    public string Name { get; }
    public Description(string name) { Name = name; }
  }
}
