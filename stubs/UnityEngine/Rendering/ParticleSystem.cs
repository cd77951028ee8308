// Stand-in for UnityEngine.ParticleSystem: its settings modules as data; nothing is emitted or drawn.
using System;

namespace UnityEngine {
  public class ParticleSystem : Component {
    [SerializeField] float _duration = 5f;
    [SerializeField] MinMaxGradient _startColor = new MinMaxGradient(Color.white);

    /// <summary>A view of the system's main settings: setting a property changes the system.</summary>
    public MainModule main => new MainModule(this);

    public struct MainModule {
      readonly ParticleSystem system;
      internal MainModule(ParticleSystem system) { this.system = system; }

      public float duration { get => system._duration; set => system._duration = value; }
      public MinMaxGradient startColor { get => system._startColor; set => system._startColor = value; }
    }

    [Serializable]
    public struct MinMaxGradient {
      [SerializeField] Color _color;
      public MinMaxGradient(Color color) { _color = color; }
      public Color color { get => _color; set => _color = value; }
      public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
    }
  }
}
