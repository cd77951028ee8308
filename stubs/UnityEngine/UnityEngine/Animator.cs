// Stand-in for UnityEngine.Animator: keeps the parameters and triggers set on it; no animation is played.
using System.Collections.Generic;

namespace UnityEngine {
  public class Animator : Behaviour {
    readonly Dictionary<string, float> floats = new Dictionary<string, float>();
    readonly HashSet<string> triggers = new HashSet<string>();

    public void SetFloat(string name, float value) => floats[name] = value;
    public void SetTrigger(string name) => triggers.Add(name);
  }
}
