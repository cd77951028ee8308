// Stand-in for UnityEngine.ParticleSystem: its settings modules as data; nothing is emitted or drawn.
using System;

namespace UnityEngine {
  public class ParticleSystem : Component {
    [SerializeField] float _duration = 5f;
    [SerializeField] MinMaxGradient _startColor = new MinMaxGradient(Color.white);
    [SerializeField] MinMaxCurve _startSpeed = new MinMaxCurve(5f);
    [SerializeField] bool _emissionEnabled = true;
    [SerializeField] MinMaxCurve _rateOverTime = new MinMaxCurve(10f);

    bool playing;

    /// <summary>Starts the system (it emits nothing here: it only counts as playing).</summary>
    public void Play() => playing = true;

    /// <summary>A view of the system's main settings: setting a property changes the system.</summary>
    public MainModule main => new MainModule(this);

    public struct MainModule {
      readonly ParticleSystem system;
      internal MainModule(ParticleSystem system) { this.system = system; }

      public float duration { get => system._duration; set => system._duration = value; }
      public MinMaxGradient startColor { get => system._startColor; set => system._startColor = value; }
      public MinMaxCurve startSpeed { get => system._startSpeed; set => system._startSpeed = value; }
    }

    /// <summary>A view of the system's emission settings: setting a property changes the system.</summary>
    public EmissionModule emission => new EmissionModule(this);

    public struct EmissionModule {
      readonly ParticleSystem system;
      internal EmissionModule(ParticleSystem system) { this.system = system; }

      public bool enabled { get => system._emissionEnabled; set => system._emissionEnabled = value; }
      /// <summary>Particles emitted per second.</summary>
      public MinMaxCurve rateOverTime { get => system._rateOverTime; set => system._rateOverTime = value; }
    }

    [Serializable]
    public struct MinMaxCurve {
      [SerializeField] float _constant;
      public MinMaxCurve(float constant) { _constant = constant; }
      public float constant { get => _constant; set => _constant = value; }
      /// <summary>The upper bound of the value; for a constant curve, the constant itself.</summary>
      public float constantMax { get => _constant; set => _constant = value; }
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
