/*
 * Builds the car selection screen around a carousel and lets controller triggers page through it.
 * The nested Init wires the shoulder triggers to the carousel's previous and next page. Controller
 * scrolling is active only while the screen is entered and there is more than one page. The
 * tracker owns the subscription and the controller scrolling init. It is released only through
 * diposeWorldBoundedScreen, since Dispose does nothing.
 */
using com.beltelor.TLPLib.Components.ui;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Reactive;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Configuration;
using com.beltelor.TLPLib.Functional;
using Assets.Code.Screens.Events;
using System;
using com.beltelor.TLPLib.Data;
using Assets.Code.Ads.GreedyGame;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Components;
using com.beltelor.LORVARELGame.AdNetworks;
using Assets.modules.screen_controller;
using com.beltelor.TLPLib.Concurrent;
using DG.Tweening;
using Assets.modules.module_sounds;
using com.beltelor.TLPLib.Android;
using com.beltelor.LORVARELGame.Analytics;
using Assets.Code.Cars.Customizable;
using Assets.Code.UI;
using com.beltelor.LORVARELGame.Components.Controller;
using JetBrains.Annotations;
using UnityEngine;
using Code.Screens.Forwarded;

namespace Assets.Code.Screens.Forwarded
{
  public abstract class CarSelectScreenBase : ScreenBehaviour
  {
    #region Inspector fields

    [SerializeField] [NotNull]
    protected Carousel carousel;
    [SerializeField] [NotNull]
    ControllerScrolling controllerScrolling;

    #endregion

    public abstract class Init : DefaultScreen, GameUsableScreen, ScreensBinding.IWorldBoundedScreen
    {
      readonly CarSelectScreenBase backing;

      protected Init(
        CarSelectScreenBase backing, UnityEngine.Camera canvasCamera,
        IRxVal<ScreenPosition> mouse, ScreensEnum screenType = ScreensEnum.CarSelect
      ) : base(screenType)
      {
        this.backing = backing;

        // Input is ignored while the carousel is still moving, so a quick second press cannot
        // start a page change on top of a running one; the amount argument is not used.
        var controllerScrollingInit = new ControllerScrolling.Init(
          backing.controllerScrolling, canvasCamera, mouse,
          (trigger, amount) =>
            {
              if (!carousel.isMoving)
              {
                if (trigger == InputController.Trigger.LeftTrigger) carousel.prevPage();
                else if (trigger == InputController.Trigger.RightTrigger) carousel.nextPage();
              }
            }
        );
        // Both values feed one flag, e.g. entered with pageCount 1 gives false and entered with
        // pageCount 3 gives true; the subscription lives in the tracker, so it stops when that is
        // disposed.
        enabled.zip(pageCount, (_enabled, count) => _enabled && count > 1)
          .subscribe(tracker, controllerScrollingInit.setEnabled);

        tracker.track(controllerScrollingInit);
      }

      public override void onEnter()
      {
        base.onEnter();
        // Entering turns the flag on after the base has run, and disable turns it off before the
        // base runs, so controller scrolling follows the screen's visible span.
        enabled.value = true;
      }
      public override void disable()
      {
        enabled.value = false;
        base.disable();
      }

      public com.beltelor.TLPLib.Reactive.IObservable<CarsSkinModel> carClick { get => _carClick; }
      protected Carousel carousel { get => backing.carousel; }
      protected readonly DisposableTracker tracker = new DisposableTracker();
      protected readonly Subject<CarsSkinModel> _carClick = new Subject<CarsSkinModel>();
      /// <summary>
      /// Starts at 1, so controller scrolling stays off until a subclass raises the page count
      /// above one.
      /// </summary>
      protected readonly IRxRef<int> pageCount = RxRef.a(1);
      readonly IRxRef<bool> enabled = RxRef.a(false);
      public abstract Option<IScreenWithCoinsView> asScreenWithCoinsView { get; }

      /// <summary>
      /// The only place the tracker is released; Dispose leaves every tracked subscription running.
      /// </summary>
      public void diposeWorldBoundedScreen() => tracker.Dispose();

      public void Dispose() { }
    }
  }
}
