/*
 * Runs a coloring mini-game screen: clicking a color swatch makes it the current color, and
 * clicking a colorable object in the scene paints it with that color. The MonoBehaviour forwards
 * Unity's Update through a private event, and the nested Init screen hooks its own per-frame click
 * handler into that event. Init merges the click streams of every swatch into one reactive value.
 * onEnter subscribes to that value to recolor the picked-color indicator, and disable detaches
 * both the update handler and that subscription.
 */
using System;
using Assets.Code.MiniGames;
using Assets.modules.screen_controller;
using JetBrains.Annotations;
using Assets.Code.Screens.enums;
using UnityEngine;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.validations;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Assets.modules.code_events.Events;
using AdvancedInspector;


namespace Assets.Code.Screens
{
  [Serializable]
  public class ColoringScreenRef : RuntimeSceneRefWithComponent<ColoringScreenBinding>
  {
  }

  public class ColoringScreenBinding : ScreenBehaviour, IMB_Update
  {
    /// <summary>
    /// Lets Init, which is not a MonoBehaviour, run per-frame input handling through this
    /// component's Update.
    /// </summary>
    private event Action onUpdate;

    public void Update()
    {
      onUpdate?.Invoke();
    }

    [SerializeField, NotNull, NonEmpty]
    private ClickableColor[] clickableColors;
    [SerializeField, NotNull]
    private UnityEitherRenderers pickedColor;
    [SerializeField, NotNull]
    private Camera camera;

    [Serializable]
    public class UnityEitherRenderers : UnityEither<Renderer, Graphic>
    {
      public UnityEitherRenderers()
      {
      }

      public UnityEitherRenderers(Either<Renderer, Graphic> either) : base(either)
      {
      }
    }

    [SerializeField, NotNull, CreateDerived]
    private CodeEvent[] onColorSelected = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived]
    private CodeEvent[] onColorPainted = CodeEvent.empty;

    public class Init : DefaultScreen, GameUsableScreen
    {
      private readonly ColoringScreenBinding backing;
      private readonly IRxVal<Color> lastPickedColor;
      private ISubscription changingColorSub;
      public override Option<IScreenAssociatedScene> associatedScene { get; }
      public override bool useBackground => false;
      public void Dispose() { }

      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;

      public Init(ColoringScreenBinding backing, RuntimeSceneRef sceneRef) : base(ScreensEnum.MiniGameColoring)
      {
        this.backing = backing;
        associatedScene = F.some<IScreenAssociatedScene>(new ScreenAssociatedScene(sceneRef));

        // Merges every swatch's colorClicked stream into one value holding the latest clicked
        // color, starting from the first swatch's color; index 0 relies on clickableColors being
        // non-empty.
        lastPickedColor = backing.clickableColors.map(color => color.colorClicked).joinAll().toRxVal(backing.clickableColors[0].color);

        backing.onUpdate += onUpdate;
      }

      private void onUpdate()
      {
        if (Input.GetMouseButtonDown(0))
        {
          // ScreenToWorldPoint reads z as distance from the camera, so passing minus the camera's
          // z projects the click onto the world plane z = 0; a camera at z = -10 gets distance 10.
          var clickPoint = backing.camera.ScreenToWorldPoint(Input.mousePosition.withZ(-backing.camera.transform.position.z));
          // Only the single collider OverlapPoint returns is checked, and the Colorable is looked
          // up on it or its parents, so the loop body runs at most once per click.
          foreach (var colorable in Physics2D.OverlapPoint(clickPoint).opt()
            .flatMap(col => col.gameObject.GetComponentInParent<Colorable>().opt()))
          {
            CodeEventExts.invoke(backing.onColorPainted);
            colorable.setColor(lastPickedColor.value);
          }
        }
      }

      public override void onEnter()
      {
        base.onEnter();
        changingColorSub = lastPickedColor.subscribe(
          backing.gameObject,
          color =>
          {
            CodeEventExts.invoke(backing.onColorSelected);
            backing.pickedColor.value.voidFold(
              renderer => renderer.material.color = color,
              graphic => graphic.color = color);
          });
      }

      public override void disable()
      {
        backing.onUpdate -= onUpdate;
        changingColorSub.unsubscribe();
        base.disable();
      }

      public override GameObject gameObject => backing.gameObject;
    }
  }
}
