/*
 * A Unity screen component that holds a serialized level-select panel. Its nested Init exposes
 * that panel's level-button clicks as the screen's level-start stream. createScreen is the factory
 * for Init: the base version only wraps the component, while subclasses can override it to build a
 * richer Init.
 */
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.ScreenElements;
using Assets.modules.screen_controller;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using AdvancedInspector;
using com.beltelor.TLPLib.Reactive;
using static Assets.Code.Screens.ScreensBinding;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
  [AdvancedInspector(true)]
  public class LevelSelectScreen : ScreenBehaviour {
    #pragma warning disable 649
    [SerializeField] protected LevelSelectPanelBase levelSelectPanel;
    #pragma warning restore 649

    /// <summary>
    /// Virtual so a subclass can return its own Init. This base version ignores eventStream, world,
    /// canvasCamera and mouse.
    /// </summary>
    public virtual Init createScreen(IObserver<ScreenEvent> eventStream, WorldModel world, Camera canvasCamera, IRxVal<ScreenPosition> mouse) => new Init(this);

    public new class Init : DefaultScreen, GameUsableScreen, IWorldBoundedScreen {
      private readonly LevelSelectScreen backing;

      /// <summary>
      /// Virtual so a subclass can replace what starts a level; here a level button click starts
      /// the level directly.
      /// </summary>
      public virtual Observable<LevelId> levelStart => backing.levelSelectPanel.levelButtonClick;
      public override GameObject gameObject => backing.gameObject;
      public LevelSelectPanelBase levelSelectPanel => backing.levelSelectPanel;

      public virtual void Dispose() {}
      public Init(LevelSelectScreen backing) : base(ScreensEnum.LevelSelect) { this.backing = backing; }

      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;
      public virtual void diposeWorldBoundedScreen() {}
    }
  }
}
