// Stand-in for UnityEngine.ParticleSystem: its settings modules as data; nothing is emitted or drawn.
using System;

namespace UnityEngine {
  public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }

  public class ParticleSystem : Component {
    [SerializeField] float _duration = 5f;
    [SerializeField] MinMaxGradient _startColor = new MinMaxGradient(Color.white);
    [SerializeField] MinMaxCurve _startSpeed = new MinMaxCurve(5f);
    [SerializeField] bool _emissionEnabled = true;
    [SerializeField] MinMaxCurve _rateOverTime = new MinMaxCurve(10f);
    [SerializeField] MinMaxCurve _rateOverDistance = new MinMaxCurve(0f);
    [SerializeField] int _maxParticles = 1000;
    Particle[] alive = Array.Empty<Particle>();

    public bool isPlaying { get; private set; }
    /// <summary>Seconds into the system's playback.</summary>
    public float time { get; set; }
    /// <summary>Starts the system (it emits nothing here: it only counts as playing).</summary>
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;

    /// <summary>Copies the live particles (those last set: nothing is emitted) into the array; returns how many.</summary>
    public int GetParticles(Particle[] particles) {
      var count = Math.Min(particles.Length, alive.Length);
      Array.Copy(alive, particles, count);
      return count;
    }

    public void SetParticles(Particle[] particles, int size) {
      alive = new Particle[Math.Min(size, _maxParticles)];
      Array.Copy(particles, alive, alive.Length);
    }

    public struct Particle {
      public Vector3 position, velocity;
    }

    /// <summary>A view of the system's main settings: setting a property changes the system.</summary>
    public MainModule main => new MainModule(this);

    public struct MainModule {
      readonly ParticleSystem system;
      internal MainModule(ParticleSystem system) { this.system = system; }

      public float duration { get => system._duration; set => system._duration = value; }
      public MinMaxGradient startColor { get => system._startColor; set => system._startColor = value; }
      public MinMaxCurve startSpeed { get => system._startSpeed; set => system._startSpeed = value; }
      public int maxParticles { get => system._maxParticles; set => system._maxParticles = value; }
    }

    /// <summary>A view of the system's emission settings: setting a property changes the system.</summary>
    public EmissionModule emission => new EmissionModule(this);

    public struct EmissionModule {
      readonly ParticleSystem system;
      internal EmissionModule(ParticleSystem system) { this.system = system; }

      public bool enabled { get => system._emissionEnabled; set => system._emissionEnabled = value; }
      /// <summary>Particles emitted per second.</summary>
      public MinMaxCurve rateOverTime { get => system._rateOverTime; set => system._rateOverTime = value; }
      /// <summary>Particles emitted per unit moved.</summary>
      public MinMaxCurve rateOverDistance { get => system._rateOverDistance; set => system._rateOverDistance = value; }
    }

    [Serializable]
    public struct MinMaxCurve {
      [SerializeField] float _constant;
      [SerializeField] ParticleSystemCurveMode _mode;
      public MinMaxCurve(float constant) { _constant = constant; _mode = ParticleSystemCurveMode.Constant; }
      public float constant { get => _constant; set => _constant = value; }
      /// <summary>Only constant curves are kept: every mode evaluates to the constant.</summary>
      public ParticleSystemCurveMode mode { get => _mode; set => _mode = value; }
      public float Evaluate(float time) => _constant;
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
