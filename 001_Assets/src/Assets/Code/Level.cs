/*
 * Holds per-level settings set in the inspector and exposes them to the rest of the game. A
 * static, lazily resolved instance lets other code reach the scene's Level. OnDestroy clears that
 * cache so the next access searches again. On Start the level normalizes every Ferr2D terrain in
 * the active scene, fixing its layer and rotation, and only then raises onLevelStart. Editor
 * validation reports a bad revive path and a zero coin reward. Nested types carry coin rewards,
 * camera field-of-view scaling and camera tracker bounds.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections.Immutable;
using AdvancedInspector;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.Utilities;
using UnityEngine.Serialization;
using DG.Tweening;
using DOTween = DG.Tweening.DOTween;

namespace Assets.Code {
  [AdvancedInspector(true)]
  public class Level : MonoBehaviour, IMB_OnDestroy, IMB_OnDrawGizmosSelected, OnObjectValidate, IMB_Awake {
    [FormerlySerializedAs("worldBindingLp")]
    [NotNull, SerializeField] private WorldBindingLevelPart _worldBindingLp;
    [Inspect("useFinishDelayProp")] 
    public float finishDelaySeconds = 0.5f;
    [SerializeField, NotNull] private UnityOptionFerr2DPath _revivePoints;
    [SerializeField] private bool _reviveInPreviousSegment;

    [FormerlySerializedAs("bottomLineZ")] 
    public float bottomLineY;
    public bool playLevelFinishSound = true;
    public bool useFinishDelay;
    [SerializeField] private CameraScaleMode _cameraScaleMode;
    public UnityOptionCameraTracker cameraTracker;
    [SerializeField] private CoinsRewardOptions _coinsRewardOptions;

    [SerializeField, Help(HelpType.Info, "If player lost more times than the cap, player advantage will not increase.")]
    private uint _playerAdvantageCap = 7u;

    /// <summary>
    /// Referenced by name from the Inspect attribute on finishDelaySeconds; mirrors useFinishDelay.
    /// </summary>
    bool useFinishDelayProp => useFinishDelay;

    [UsedImplicitly]
    public void Awake() {
    }

    /// <summary>
    /// A revive path is checked only when one is set. If ValidatedInput.create returns an error for
    /// its vertices, that error becomes an ErrorMsg. A second ErrorMsg follows when the level
    /// grants neither distance coins nor additional coins.
    /// </summary>
    public IEnumerable<ErrorMsg> onObjectValidate(UnityEngine.Object containingComponent) =>
      _revivePoints.value
                   .SelectMany(
                      points => CarPathProgressManager
                               .ValidatedInput.create(
                                  points.pathVerts.ToImmutableArray()
                                ).leftValue,
                      (points, err) => new ErrorMsg(err)
                    )
                   .asEnum()
                   .Concat(
                      (!_coinsRewardOptions.addCoinsForDistance &&
                       _coinsRewardOptions.additionalCoins == 0)
                     .opt(new ErrorMsg("Coins reward for level is 0"))
                     .asEnum()
                    );

    public WorldBindingLevelPart worldBindingLp => _worldBindingLp;

    /// <summary>
    /// None when no revive path is assigned. Otherwise the vertices go to world space and are
    /// ordered left to right: if the first x exceeds the last, the array is reversed. For example,
    /// world x values 10, 5, 0 become 0, 5, 10, and an empty path stays empty.
    /// </summary>
    public Option<ImmutableArray<Vector2>> getRevivePoints =>
      _revivePoints.value.map(
        path => {
          var arr = path.pathVerts.Select(
              v => (Vector2) path.transform.TransformPoint(v)).ToArray();
          return arr.Length > 0
              && arr[0].x > arr[arr.Length - 1].x
               ? arr.Reverse().ToImmutableArray()
               : arr.ToImmutableArray();
        });

    static Level _instance;

    /// <summary>
    /// Searches the scene with FindObjectOfType when the cache is null or points at a destroyed
    /// object, using Unity's overloaded bool check. If nothing is found, it logs an error and still
    /// returns the null or dead reference.
    /// </summary>
    public static Level instance {
      get {
        if (!_instance) {
          _instance = FindObjectOfType<Level>();
          if (Log.d.isDebug()) Log.d.debug(
            $"Level instance is null or dead, tried to resolve, result={_instance}"
          );
        }

        if (!_instance) Log.d.error("Can't find level instance!");

        return _instance;
      }
    }

    public void OnDestroy() {
      // Clears the cache only when it points at this object, so destroying an old Level doesn't
      // drop a newer one.
      if (_instance == this) _instance = null;
    }

    public static event Act<Level> onLevelStart;

    [UsedImplicitly]
    internal void Start() {
      var scene = SceneManager.GetActiveScene();

      var levelParts = scene.findObjectsOfTypeAll<Ferr2DT_PathTerrain>();
      foreach (var terrain in levelParts) {
        // Terrain still on the Default layer moves to the Terrain layer; other layers are kept.
        if (terrain.gameObject.layer == (int) unity_setting_handles.Layers.Default)
          terrain.gameObject.layer = (int) unity_setting_handles.Layers.Terrain;
        if (!terrain.createCollider) continue; // Skip if we don't create collider for it.
        // workaround to be able to rotate terrain which has colliders
        var rot = terrain.transform.localRotation.eulerAngles;
        // Only z rotation survives; for example, euler (10, 0, 45) is logged and becomes (0, 0,
        // 45).
        if (rot.x != 0 || rot.y != 0) {
          if (Log.d.isInfo())
            Log.d.info($"Bad terrain rotation: {terrain.name}, x={rot.x} y={rot.y}");
          terrain.transform.localRotation =
            Quaternion.Euler(new Vector3(0, 0, rot.z));
        }
      }

      onLevelStart?.Invoke(this);
    }

    /// <summary>
    /// For each configured tracker, draws yMin and yMax as green lines and those bounds pulled
    /// inward by yOffset as blue lines, from x -5000 to 5000 at z 0.
    /// </summary>
    public void OnDrawGizmosSelected() {
      // Draw out tracker boundaries as lines.
      foreach (var bs in cameraTracker.value) {
        // For example, yMin 0, yMax 10 and yOffset 2 give blue lines at y 2 and 8.
        var yMinWithOffset = bs.yMin + bs.yOffset;
        var yMaxWithOffset = bs.yMax - bs.yOffset;

        Debug.DrawLine(
          new Vector3(-5000, bs.yMin, 0),
          new Vector3(5000, bs.yMin, 0), Color.green);
        Debug.DrawLine(
          new Vector3(-5000, bs.yMax, 0),
          new Vector3(5000, bs.yMax, 0), Color.green);

        Debug.DrawLine(
          new Vector3(-5000, yMinWithOffset, 0),
          new Vector3(5000, yMinWithOffset, 0), Color.blue);
        Debug.DrawLine(
          new Vector3(-5000, yMaxWithOffset, 0),
          new Vector3(5000, yMaxWithOffset, 0), Color.blue);
      }
    }

    public bool reviveInPreviousSegment => _reviveInPreviousSegment;
    public CameraScaleMode cameraScaleMode => _cameraScaleMode;
    public CoinsRewardOptions coinsRewardOptions => _coinsRewardOptions;
    public uint playerAdvantageCap => _playerAdvantageCap;

    [Serializable]
    public class CoinsRewardOptions {
      [SerializeField] private bool _addCoinsForDistance = true;
      [SerializeField] private uint _additionalCoins;
      public bool addCoinsForDistance => _addCoinsForDistance;
      public uint additionalCoins => _additionalCoins;
    }

    /// <summary>
    /// Horizontal sets a fixed 60 degree vertical FOV and a background scale of 1. Vertical derives
    /// the vertical FOV from a fixed horizontal FOV and scales the background for screens narrower
    /// than 16:9.
    /// </summary>
    [Serializable]
    public class CameraScaleMode {
      enum Mode : byte { Horizontal, Vertical }

      const float HORIZONTAL_FOV = 91.49284f;
      const float DEFAULT_FOV = 60f;
      const float TARGET_ASPECT_RATIO = 16f / 9f;

      [SerializeField] Mode _mode = Mode.Horizontal;
      
      /// <summary>
      /// vFOV = 2·atan(tan(hFOV/2) / aspect); at aspect 16:9 this traces to about 60 degrees, and
      /// narrower screens get a larger vertical FOV.
      /// </summary>
      static float calculateVerticalFOV(Camera camera) {
        float horizontalFOV = HORIZONTAL_FOV * Mathf.Deg2Rad; 		
        float calculatedFOV = 2 * Mathf.Atan(Mathf.Tan(horizontalFOV / 2) / camera.aspect);
        return calculatedFOV * Mathf.Rad2Deg;
      }

      /// <summary>
      /// Always applies Horizontal defaults, whatever mode an instance is configured with.
      /// </summary>
      public static void resetValues(Camera camera, IRxRef<float> backgroundScale) =>
        apply(Mode.Horizontal, camera, backgroundScale);

      public void apply(Camera camera, IRxRef<float> backgroundScale) => 
        apply(_mode, camera, backgroundScale);
      
      static void apply(Mode mode, Camera camera, IRxRef<float> backgroundScale) {
        switch (mode) {
          case Mode.Horizontal: {
            camera.fieldOfView = DEFAULT_FOV;
            backgroundScale.value = 1f;
            break;
          }
          case Mode.Vertical: {
            camera.fieldOfView = calculateVerticalFOV(camera);
            backgroundScale.value = bkf();
            break;
          }
          default: throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
        }
      }

      /// <summary>
      /// Returns the target aspect divided by the current aspect. A 1024x768 screen gives 1.778 ×
      /// 0.75 ≈ 1.33, while 16:9 or wider gives 1.
      /// </summary>
      internal static float bkf(){
        float currentAR = (float)Screen.width / (float)Screen.height;

        //If our AR is bigger then our target AR - no need to scale, return 1
        if (currentAR >= TARGET_ASPECT_RATIO){
          return 1f;
        }
        return TARGET_ASPECT_RATIO * ((float)Screen.height / (float)Screen.width);
      }
    }

    /// <summary>
    /// Non-generic subclasses let Unity serialize these optional fields.
    /// </summary>
    [Serializable] public class UnityOptionCameraTracker: UnityOption<CameraTrackerBoundaries> {}
    [Serializable] public class UnityOptionFerr2DPath: UnityOption<Ferr2D_Path> { }
    [Serializable]
    public struct CameraTrackerBoundaries {
      public float yMin;
      public float yMax;
      public float yOffset;
      public float xOffset;
    }
  }
}
