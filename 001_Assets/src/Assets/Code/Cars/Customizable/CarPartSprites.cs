/*
 * Runs a customizable car part's runtime visuals on top of the base sprite data: particle systems,
 * trail drawers, part animations, and game objects whose active state depends on the screen.
 * customizationUiInit, init or initUi is called depending on where the part is shown. The first
 * two also restart particles one frame later. In gameplay, lateUpdate sets particle emission from
 * drive mode and body speed, then forwards to the animations. inMenuUpdate plays that role when
 * the car is drawn in a menu, pushing local-space particles by a fixed movement each frame.
 */
#region

using System;
using System.Linq;
using Assets.Code.Cars.assets;
using Assets.Code.CarVisuals;
using JetBrains.Annotations;
using Smooth.Dispose;
using Smooth.Pools;
using Spine.Unity;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using UnityEngine.Events;
using com.beltelor.TLPLib.unity_serialization;
using static Assets.Code.Cars.Customizable.CarPartSelectionTab;

#endregion

namespace Assets.Code.Cars.Customizable {
public class CarPartSprites : CarPartSpritesBase {
  private const string PARTICLE_TRAIL_GROUP = "Particles and Trails";
  /// <summary>
  /// Restarted one frame after customizationUiInit or init, and adjusted every frame by lateUpdate
  /// and inMenuUpdate.
  /// </summary>
  [SerializeField, NotNull, Tooltip("Particles that will be enabled on next frame"), AdvancedInspector.GroupAttribute(PARTICLE_TRAIL_GROUP), AdvancedInspector.TabAttribute(EditorTab.Runtime)]
  private ParticleSystem[] particleSystems = F.emptyArray<ParticleSystem>();
  [SerializeField, AdvancedInspector.TabAttribute(EditorTab.Runtime)] 
  private CarAnimationBase[] carAnimations;
  /// <summary>
  /// Scales body speed into emission rate over time, and only when emissionRateBasedOnSpeed is set:
  /// a speed of 4 with modifier 2.5 gives 10 particles per second.
  /// </summary>
  [SerializeField, AdvancedInspector.Inspect("useEmissionRateBasedOnSpeed"), AdvancedInspector.GroupAttribute(PARTICLE_TRAIL_GROUP), AdvancedInspector.TabAttribute(EditorTab.Runtime)] 
  private float emissionRateModifier = 1f;
  [SerializeField, AdvancedInspector.GroupAttribute(PARTICLE_TRAIL_GROUP), AdvancedInspector.TabAttribute(EditorTab.Runtime)] 
  private bool emitWhileOnlyMovingForward;
  [SerializeField, AdvancedInspector.GroupAttribute(PARTICLE_TRAIL_GROUP), AdvancedInspector.TabAttribute(EditorTab.Runtime)] 
  private bool emissionRateBasedOnSpeed;
  [SerializeField, NotNull, AdvancedInspector.GroupAttribute(PARTICLE_TRAIL_GROUP), AdvancedInspector.TabAttribute(EditorTab.Runtime)] 
  private UITrailData[] _trailDrawerDatas = F.emptyArray<UITrailData>();
  [SerializeField, NotNull, AdvancedInspector.GroupAttribute(PARTICLE_TRAIL_GROUP), AdvancedInspector.TabAttribute(EditorTab.Runtime)]
  private UnityOptionUIParticlesdData _particlesUiOverride;
  [SerializeField, NotNull, AdvancedInspector.TabAttribute(EditorTab.Runtime)] 
  private UnityOptionMotoCharacterBinding _motoCharacterBinding;

  private const string MIGRATION = "Migrate this";
  [SerializeField, NotNull, AdvancedInspector.GroupAttribute(MIGRATION), AdvancedInspector.Help(AdvancedInspector.HelpType.Warning, "onInitialize is not used anymore, use _goStateOverrides")]
  private UnityEvent onInitialize = new UnityEvent();

  /// <summary>
  /// Pairs one game object with the active state it takes in customization, in other UI and on the
  /// play screen; each init method reads only its own flag.
  /// </summary>
  [Serializable] class GameObjectStateHandler {
    [SerializeField, NotNull] GameObject _gameObject;
    [SerializeField, AdvancedInspector.Help(AdvancedInspector.HelpType.Information, "Enabled in all game UI, except customization screen.")] 
    bool _enabledInUI = true;
    [SerializeField] public bool _enabledInCustomization = true;
    [SerializeField] public bool _enabledInPlayscreen = true;

    public void initUI() => _gameObject.SetActive(_enabledInUI);
    public void initCarCustomization() => _gameObject.SetActive(_enabledInCustomization);
    public void initPlayScreen() => _gameObject.SetActive(_enabledInPlayscreen);

    public GameObject gameObject => _gameObject;
    public bool enabledInUI => _enabledInUI;
    public bool enabledInCustomization => _enabledInCustomization;
    public bool enabledInPlayscreen => _enabledInPlayscreen;
  }

  /// <summary>
  /// Applied in array order by customizationUiInit, init and initUi, so the last entry for a shared
  /// object wins.
  /// </summary>
  [SerializeField, NotNull, AdvancedInspector.Help(AdvancedInspector.HelpType.Information, "Used when different gameobject state is needed in UI/PlayScreen.")]
  private GameObjectStateHandler[] _goStateOverrides = F.emptyArray<GameObjectStateHandler>();
  [SerializeField, AdvancedInspector.Help(AdvancedInspector.HelpType.Information, "Used when additional initialization is needed."), AdvancedInspector.TabAttribute(EditorTab.Runtime)] 
  private CarPartInitializer[] _additionalInitializers;

  bool useEmissionRateBasedOnSpeed => emissionRateBasedOnSpeed;

  // Is invoked during car customization screen.
  public void customizationUiInit() {
    // Emission is switched off and the object deactivated at once, then both are restored and Play
    // is called a frame later. The emission module is a struct, but its setters write through to
    // the particle system.
    foreach (var particles in particleSystems) {
      var emission = particles.emission;
      emission.enabled = false;
      particles.gameObject.SetActive(false);
      // Particles should be enabled on the next frame, because current version of Unity has
      // some strange bug in UI where particles of gameobjects that just went out visibility
      // from UI re-emit all their particles.
      ASync.NextFrame(this, () => {
        particles.gameObject.SetActive(true);
        emission.enabled = true;
        particles.Play();
      });
    }

    // This is important so that `trailDrawer` knows that it has to update.
    foreach (var trailDrawerData in _trailDrawerDatas) {
      // Activated and given the entry's fixed world speed, (-30, 0, 0) unless set otherwise in the
      // asset.
      trailDrawerData.trailDrawer.gameObject.SetActive(true);
      trailDrawerData.trailDrawer.setForcedWorldSpeed(trailDrawerData.uiTrailWorldSpeed);
    }
    
    foreach (var handler in _goStateOverrides) handler.initCarCustomization();
  }

  /// <summary>
  /// Play-screen setup: the same deferred particle restart as customizationUiInit, but trail
  /// drawers are left alone and overrides use their play-screen flag.
  /// </summary>
  public void init() {
    foreach (var particles in particleSystems) {
      var emission = particles.emission;
      emission.enabled = false;
      particles.gameObject.SetActive(false);
      // Particles should be enabled on the next frame, because current version of Unity has
      // some strange bug in UI where particles of gameobjects that just went out visibility
      // from UI re-emit all their particles.
      ASync.NextFrame(this, () => {
        particles.gameObject.SetActive(true);
        emission.enabled = true;
        particles.Play();
      });
    }

    foreach (var handler in _goStateOverrides) handler.initPlayScreen();
  }

  /// <summary>
  /// When car sprites initialized in UI, active/inactive of gameobjects can be different.
  /// </summary>
  public void initUi() {
    // Only the state overrides change; particles and trails are not restarted here.
    foreach (var handler in _goStateOverrides) handler.initUI();
  }

  public UnityOptionMotoCharacterBinding motoCharacterBinding => _motoCharacterBinding;

  public CarPartInitializer[] additionalInitializers => _additionalInitializers;

  /// <summary>
  /// Applies both emission rules to every particle system, then passes the same arguments to each
  /// car animation; with neither flag set the particle loop changes nothing.
  /// </summary>
  public void lateUpdate(
    BaseCar car,
    Option<CarAudioPlayer> maybeCarAudio,
    BaseCar.DriveMode driveMode,
    int lastWheelCollision
  ) {
    foreach (var particles in particleSystems) {
      var emission = particles.emission;
      if (emitWhileOnlyMovingForward) {
        emission.enabled = driveMode == BaseCar.DriveMode.AccelerateForward;
      }

      if (emissionRateBasedOnSpeed) {
        // Replaces the rate curve with a constant: a speed of 6 with modifier 0.5 gives 3
        // particles per second.
        emission.rateOverTime = new ParticleSystem.MinMaxCurve(
          car.body.velocity.magnitude * emissionRateModifier
        );
      }
    }

    foreach (var carAnimation in carAnimations) {
      carAnimation.update(car, maybeCarAudio, driveMode, lastWheelCollision);
    }
  }
  
  #region Car UI drawing

  [Serializable]
  class UIParticlesData {
    /// <summary>
    /// Scales the rate read from the rate-over-distance curve at 0.7 in inMenuUpdate.
    /// </summary>
    [SerializeField] float _rateOverTimeMultiplier = 5f;
    /// <summary>
    /// Added to every live particle's velocity on each menu frame, so it accumulates: after three
    /// frames a particle has gained (-15, 0, 0).
    /// </summary>
    [SerializeField] Vector3 _movement = new Vector3(-5, 0, 0);
    
    public float rateOverTimeMultiplier => _rateOverTimeMultiplier;
    public Vector3 movement => _movement;
  }

  [Serializable] class UITrailData {
    [SerializeField] Vector3 _uiTrailWorldSpeed = new Vector3(-30, 0, 0);
    [SerializeField, NotNull] TrailDrawer _trailDrawer;
    public Vector3 uiTrailWorldSpeed => _uiTrailWorldSpeed;
    public TrailDrawer trailDrawer => _trailDrawer;
  }

  /// <summary>
  /// This method is called every frame when car is displayed in UI.
  /// </summary>
  public void inMenuUpdate() {
    foreach (var carAnimation in carAnimations) {
      carAnimation.inMenuUpdate();
    }
    
    // For particles / trails which are generated in car's coordinate system ("Local" coodinate space),
    // we update their position manually.
    foreach (var particles in particleSystems) {
      var emission = particles.emission;
      foreach (var particlesData in _particlesUiOverride.value) {
        // The rate-over-distance curve is sampled at this speed to derive a time-based rate.
        const float MAX_SPEED = 0.7f;

        // Sized to maxParticles so GetParticles can return every live particle; a new array is
        // allocated per system per frame.
        var particlesArray = new ParticleSystem.Particle[particles.main.maxParticles];

        var rateOverTime = emission.rateOverTime;
        // Turns distance-based emission into time-based emission: a curve value of 4 with
        // multiplier 5 gives 20 per second.
        rateOverTime.constant = particlesData.rateOverTimeMultiplier * emission.rateOverDistance.Evaluate(MAX_SPEED);
        rateOverTime.mode = ParticleSystemCurveMode.Constant;
        // Written back because rateOverTime returns a struct copy.
        emission.rateOverTime = rateOverTime;

        // Returns how many particles are alive; only that many entries are changed and passed back
        // to SetParticles.
        var particlesCount = particles.GetParticles(particlesArray);

        for (var i = 0; i < particlesCount; i++) {
          particlesArray[i].velocity += particlesData.movement;
        }

        particles.SetParticles(particlesArray, particlesCount);
      }
    }
  }

  #endregion
  
  #region Unity serializable wrappers

  /// <summary>
  /// A concrete, non-generic subclass gives Unity a type it can serialize for this optional field.
  /// </summary>
  [Serializable]
  public class UnityOptionMotoCharacterBinding : UnityOption<MotoCharacterBinding> { }

  [Serializable]
  class UnityOptionUIParticlesdData : UnityOption<UIParticlesData> { }

  #endregion
}
}
