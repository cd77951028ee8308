/*
 * Extends the level-select screen so that tapping a level opens an info panel instead of starting
 * the level, and adds a gas-refill panel. The Init constructor wires button clicks to panel
 * visibility. It routes the info panel's play button, carrying the remembered level id, into its
 * own levelStart subject, and sends refill choices to the event stream. The subscriptions and the
 * scrolling controller are registered in one tracker, which diposeWorldBoundedScreen disposes.
 * onEnter and disable switch controller scrolling on and off, and handleBack closes an open panel
 * before anything else.
 */
using Assets.Code.Models;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Events;
using Assets.Code.UI;
using Assets.modules.screen_controller;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using AdvancedInspector;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
  [AdvancedInspector(true)]
  public class LevelSelectScreenAdvanced : LevelSelectScreen {
    #pragma warning disable 649
    [SerializeField, NotNull] private LevelInfoPanelBinding levelInfoPanel;
    [SerializeField, NotNull] private GasRefillPanelBinding gasRefillPanel;
    [SerializeField, NotNull] private GameObject refillButton;
    [SerializeField, NotNull] private ControllerScrollingGameObject controllerScrolling;
    #pragma warning restore 649

    public override LevelSelectScreen.Init createScreen(IObserver<ScreenEvent> eventStream, WorldModel world, Camera canvasCamera, IRxVal<ScreenPosition> mouse) =>
      new Init(this, eventStream, world, canvasCamera, mouse);
    
    public new class Init : LevelSelectScreen.Init {
      private readonly LevelSelectScreenAdvanced backing;
      private readonly WorldModel world;

      /// <summary>
      /// Overrides the base levelStart, so a level starts only through the info panel's play button
      /// and not on a direct level-button click.
      /// </summary>
      private readonly Subject<LevelId> advancedPlayClick = new Subject<LevelId>();
      public override Observable<LevelId> levelStart => advancedPlayClick;
      /// <summary>
      /// Holds the level last shown in the info panel; the play button pushes this value.
      /// </summary>
      private LevelId selectedLevelId;
      
      private LevelInfoPanelBinding levelInfoPanel => backing.levelInfoPanel;
      private GasRefillPanelBinding gasRefillPanel => backing.gasRefillPanel;
      private readonly ControllerScrollingGameObject.Init controllerScrolling;

      private readonly DisposableTracker tracker = new DisposableTracker();

      public Init(
        LevelSelectScreenAdvanced backing, IObserver<ScreenEvent> eventStream, WorldModel world, Camera canvasCamera, IRxVal<ScreenPosition> mouse
      ) : base(backing) {
        this.backing = backing;
        this.world = world;
        controllerScrolling = new ControllerScrollingGameObject.Init(
          backing.controllerScrolling, canvasCamera, mouse, Option<UnityEngine.UI.CustomScrollRect>.None
        );
        // Tracked so it is disposed together with the subscriptions in diposeWorldBoundedScreen.
        tracker.track(controllerScrolling);
        
        hidePanels();

        levelInfoPanel.playButton.uiClick().subscribe(tracker, _ => {
          hidePanels();
          advancedPlayClick.push(selectedLevelId);
        });
        
        backing.levelSelectPanel.levelButtonClick.subscribe(tracker, levelId => {
          // Levels that the world model says cannot be played are ignored, and no panel opens.
          if (world.canPlayLevel(levelId)) showLevelInfoPanel(levelId);
        });

        levelInfoPanel.closeButton.uiClick().join(gasRefillPanel.closeButton.uiClick()).subscribe(tracker, 
          _ => hidePanels()
        );

        // Merges the three refill buttons into one stream of modes; for example, the buy button
        // yields Mode.Buy, which is sent together with this screen's analytics name.
        ObservableOps.joinAll(new[] {
          gasRefillPanel.freeRefill.uiClick().map(_ => ScreenEventRefillClicked.Mode.Free),
          gasRefillPanel.buyRefill.uiClick().map(_ => ScreenEventRefillClicked.Mode.Buy),
          gasRefillPanel.watchVideo.uiClick().map(_ => ScreenEventRefillClicked.Mode.WatchAd)
        }).subscribe(tracker, mode => eventStream.push(new ScreenEventRefillClicked(mode, this.analyticsScreenName())));

        backing.refillButton.uiClick().subscribe(tracker, _ => showRefillPanel());
      }

      public override void onEnter() {
        base.onEnter();
        hidePanels();
        controllerScrolling.setEnabled(true);
      }

      public override void disable() {
        controllerScrolling.setEnabled(false);
        base.disable();
      }

      public override void diposeWorldBoundedScreen() {
        tracker.Dispose();
        base.diposeWorldBoundedScreen();
      }

      public override bool handleBack() {
        // Returns true when back closed a panel, so the press is consumed; otherwise the caller
        // handles back.
        if (levelInfoPanel.gameObject.activeSelf || gasRefillPanel.gameObject.activeSelf) {
          hidePanels();
          return true;
        } else return false;
      }

      private void hidePanels() {
        levelInfoPanel.gameObject.SetActive(false);
        hideRefillPanel();
      }
      public void showLevelInfoPanel(LevelId levelId) {
        // Closes any open panel first so that only the info panel shows. The level id is stored
        // before setLevel fills the panel.
        hidePanels();
        selectedLevelId = levelId;
        levelInfoPanel.gameObject.SetActive(true);
        levelInfoPanel.setLevel(levelId, world);
      }

      public void showRefillPanel() {
        hidePanels();
        gasRefillPanel.show();
      }

      public void hideRefillPanel() => gasRefillPanel.hide();
    }
  }
}
