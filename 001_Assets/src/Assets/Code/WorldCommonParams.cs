/*
 * Serializable bundle of world-wide tuning: car depth, gravity, camera zoom, movement, clipping
 * and shake, the menu background colour and binding, audio mixer group, snapshot and music, trick
 * graphics style, tilt-control colour, customization background, terrain material and play icon.
 * Each serialized field has a read-only property, and two properties give different views of one
 * field.
 */
using UnityEngine;
using System;
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using Assets.Code.Screens.CarCustomization;
using UnityEngine.Serialization;
using AdvancedInspector;
using JetBrains.Annotations;
using UnityEngine.Audio;

namespace Assets.Code {
  [Serializable]
  public class WorldCommonParams {
    /// <summary>
    /// Inspector group name that gathers the audio fields together.
    /// </summary>
    const string
      GROUP_SOUNDS = "Sounds";

    [SerializeField] float _carZ = 0;
    public float carZ => _carZ;
    [SerializeField] float _gravity = -15f;
    public float gravity => _gravity;
    [SerializeField] float _initialCameraZoom = -28.3f;
    public float initialCameraZoom => _initialCameraZoom;
    [SerializeField] float _cameraSpeedZoom = 0.30f;
    public float cameraSpeedZoom => _cameraSpeedZoom;
    [SerializeField] float _cameraZoomChangeSpeed = 5f;
    public float cameraZoomChangeSpeed => _cameraZoomChangeSpeed;
    [SerializeField] float _cameraMoveChangeSpeed = 100000f;
    public float cameraMoveChangeSpeed => _cameraMoveChangeSpeed;
    [SerializeField] float _cameraFarClip = 1210f;
    public float cameraFarClip => _cameraFarClip;
    [SerializeField] WorldBinding.CameraSpeedZoomMode _cameraSpeedZoomMode;
    public WorldBinding.CameraSpeedZoomMode cameraSpeedZoomMode => _cameraSpeedZoomMode;
    [SerializeField] bool _enableCameraShake = true;
    public bool enableCameraShake => _enableCameraShake;
    [SerializeField] Vector3 _cameraOffset = new Vector3(7f, 0, 0);
    public Vector3 cameraOffset => _cameraOffset;
    [SerializeField] Color _backgroundImageColorInMenu = Color.white;
    public Color backgroundImageColorInMenu => _backgroundImageColorInMenu;
    [NotNull, SerializeField] WorldBackgroundBinding _backgroundEither;
    public WorldBackgroundBinding backgroundEither => _backgroundEither;
    [SerializeField, AdvancedInspector.Group(GROUP_SOUNDS)] AudioMixerGroup _optionalBackgroundAudioGroup;
    public AudioMixerGroup optionalBackgroundAudioGroup => _optionalBackgroundAudioGroup;
    [SerializeField, AdvancedInspector.Group(GROUP_SOUNDS)] AudioMixerSnapshot _optionalDefaultAMSnapshot;
    public AudioMixerSnapshot optionalDefaultAMSnapshot => _optionalDefaultAMSnapshot;
    /// <summary>
    /// Option view of the snapshot field, while optionalDefaultAMSnapshot returns the raw
    /// reference.
    /// </summary>
    public Option<AudioMixerSnapshot> defaultAMSnapshot => F.opt(_optionalDefaultAMSnapshot);
    [SerializeField, AdvancedInspector.Group(GROUP_SOUNDS)]
    UnityOptionAudioClip _backgroundMusic;
    public UnityOptionAudioClip backgroundMusic => _backgroundMusic;

    [SerializeField] UnityOptionGraphicStyle _tricksGraphicStyleOpt;
    public UnityOptionGraphicStyle tricksGraphicStyleOpt => _tricksGraphicStyleOpt;
    [SerializeField]
    bool _useTiltControlsColor = true;
    /// <summary>
    /// Referenced by name from the Inspect attribute on _tiltControlsColor; it returns the same
    /// flag as useTiltControlsColor.
    /// </summary>
    public bool tiltControlsColorsBeingUsed => _useTiltControlsColor;
    public bool useTiltControlsColor => _useTiltControlsColor;

    [SerializeField, Inspect("tiltControlsColorsBeingUsed")] Color _tiltControlsColor;
    public Color tiltControlsColor => _tiltControlsColor;
    /// <summary>
    /// Defaults to Some background data with no garage background and the shadow on, so new
    /// instances start with a value rather than None.
    /// </summary>
    [NotNull, SerializeField]
    UnityOptionCustomizationBackgroundData _customizationBackgroundData = new UnityOptionCustomizationBackgroundData(
      new CustomizationBackgroundData(new UnityOptionGarageBackground(Option<CarCustomizationGarageBinding>.None), true).some()
    );
    public UnityOptionCustomizationBackgroundData customizationBackgroundData => _customizationBackgroundData;

    [NotNull, SerializeField] UnityOptionFerr2DTerrainMaterial _terrain;
    public UnityOptionFerr2DTerrainMaterial terrain => _terrain;
    /// <summary>
    /// FormerlySerializedAs keeps values saved under the old field name playIcon.
    /// </summary>
    [FormerlySerializedAs("playIcon"), NotNull, SerializeField] Sprite _playIcon;
    public Sprite playIcon => _playIcon;
  }
}
