/*
 * Scene-level holder of inspector-assigned references that other code reads: screens, canvases,
 * cameras, background, audio, menu terrain, ad view prefabs and game data. Awake first initializes
 * testing shortcuts. It then adds a performance test object only in the editor. Finally it spawns
 * the screenshot helper only when shortcuts are enabled and the game runs in the editor or a
 * desktop player.
 */
using Assets.Code.Cars.assets;
using Assets.Code.Cars.Customizable;
using Assets.Code.GameType;
using Assets.Code.Screens;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame.lorvarel_adnet.views;
using JetBrains.Annotations;
using UnityEngine;
using com.beltelor.TLPLib.Components.Interfaces;

namespace Assets.Code {
  public class Main: MonoBehaviour, IMB_Awake {
    [NotNull] public Transform gyroBackgroundParent;
    [NotNull, SerializeField] DataForGameTypeReference _gameData;
    /// <summary>
    /// Reads the data through the serialized reference on every access.
    /// </summary>
    public DataForGameType gameData => _gameData.data;
    [NotNull] public ScreensBinding screens;
    [NotNull] public RateUs rateUs;
    [NotNull] public RectTransform additionalButtonsPanel;
    [NotNull] public Canvas canvas;
    [NotNull] public Camera canvasCamera;
    [NotNull] public SpriteRenderer background;
    [NotNull, SerializeField] OfferwallButtonPositions _offerwallButtonPositions;
    public OfferwallButtonPositions offerwallButtonPositions => _offerwallButtonPositions;
    [NotNull] public Ferr2DT_PathTerrain menuTerrain;
    [NotNull] public AudioSource backgroundAudio;
    [NotNull] public AudioBinding audioBinding;
    [NotNull] public GameObject splashGo;
    [NotNull] public GameObject smokeGo;
    [NotNull] public RectTransform canvasForeground;
    [NotNull, SerializeField] TakeScreenshot takeScreenshotPrefab;
    [NotNull, SerializeField] Camera _mainCamera;
    public Camera mainCamera => _mainCamera;
    [NotNull] public Shader optimizedUIDefaultShader;
    [NotNull] public CarMaterialFactory carMaterialFactory;
    public Audio coinCollectSound;
    [NotNull] public LoadingCoverBinding loadingCoverBinding;
    [NotNull, SerializeField] private CarAudioDataSO _defaultCarDriveAudio;
    public CarAudioDataSO defaultCarDriveAudio { get => _defaultCarDriveAudio; }
    [NotNull, SerializeField] private LORVARELAdNetInterstitialAdView _interstitialAdViewPrefab;
    public LORVARELAdNetInterstitialAdView interstitialAdViewPrefab { get => _interstitialAdViewPrefab; }
    [NotNull, SerializeField] private LORVARELAdNetBannerAdView _bannerAdViewPrefab;
    public LORVARELAdNetBannerAdView bannerAdViewPrefab { get => _bannerAdViewPrefab; }

    public void Awake() {
      // Runs before TestingShortcuts.enabled is read below.
      TestingShortcuts.init();
      if (Application.isEditor) {
        // Gated on Application.isEditor, so player builds never create this object.
        new GameObject("Performance").AddComponent<Performance.PerformanceTest>();
      }
      // Limited to the editor and the Windows, macOS and Linux standalone players; other platforms
      // skip the helper even with shortcuts enabled.
      if (TestingShortcuts.enabled && (
        Application.isEditor
        || Application.platform == RuntimePlatform.WindowsPlayer
        || Application.platform == RuntimePlatform.OSXPlayer
        || Application.platform == RuntimePlatform.LinuxPlayer
      )) {
        Instantiate(takeScreenshotPrefab);
      }
    }
  }
}
