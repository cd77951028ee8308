/*
 * Drives the About screen: Init binds the AboutScreen component's serialized buttons to screen
 * events. The two legal-document clicks push open-URL events into the given stream, and the close
 * click pushes a back event. Consent controls appear only where the consent law set allows them: a
 * data-collection toggle for the global law and a privacy-settings button for GDPR. The
 * privacy-settings button spawns a GDPR gate under the screen and stores how to tear it down in
 * backAction. handleBack therefore closes an open gate first and defers to the base screen only
 * when no gate is open.
 */
using System;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.user_consent;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using JetBrains.Annotations;
using UnityEngine;
using DialogFactory = Assets.Code.Screens.Factories.DialogFactory;
using Assets.modules.legal_gates;

namespace Assets.Code.Screens
{
    public class AboutScreen : ScreenBehaviour
    {
        [NotNull, SerializeField] UIClickForwarder close;
        [NotNull, SerializeField] UIClickForwarder termsOfService;
        [NotNull, SerializeField] UIClickForwarder privacyPolicy;
        [NotNull, SerializeField] DataCollectionToggle dataCollection;
        [NotNull, SerializeField] UIClickForwarder privacySettings;
        [NotNull, SerializeField] GDPRConsentBinding.GDPRConsentBindingPrefab gdprPrefab;

        AboutScreen() { }

        public class Init : DefaultScreen, GameUsableScreen
        {
            readonly AboutScreen backing;

            public void Dispose() { }

            public Option<IScreenWithCoinsView> asScreenWithCoinsView =>
                Option<IScreenWithCoinsView>.None;

            /// <summary>
            /// Holds the teardown for an open GDPR gate, or None when no gate is open. It is set on
            /// the privacy-settings click and cleared when the gate completes or back is handled.
            /// </summary>
            Option<Action> backAction = Option<Action>.None;

            public Init(
                AboutScreen backing, com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream,
                LazyVal<DialogFactory> dialogFactory, DataCollectionConsent lawSet
            ) : base(Screens.enums.ScreensEnum.About) {
                this.backing = backing;
                backing.privacyPolicy.onClick.subscribe(
                    backing.gameObject,
                    _ => eventStream.push(new ScreenEventOpenUrl(
                        "http://legal.example/KidsPrivacyPolicy.html", baseScreenName
                    ))
                );
                backing.termsOfService.onClick.subscribe(
                    backing.gameObject,
                    _ => eventStream.push(new ScreenEventOpenUrl(
                        "http://legal.example/KidsTermOfUse.html", baseScreenName
                    ))
                );
                backing.close.onClick.subscribe(
                    backing.gameObject,
                    _ => eventStream.push(ScreenEventBackClicked.default_)
                );

                // fold yields false when the law set has no global part, so the toggle is then
                // hidden and never initialized. It is shown only when that part reports
                // canConsent.
                var showDataCollectionConsent = lawSet.asGlobal.fold(false, ct => ct.canConsent);
                backing.dataCollection.gameObject.SetActive(showDataCollectionConsent);
                if (showDataCollectionConsent) {
                    new DataCollectionToggle.Init(backing.dataCollection, dialogFactory);
                }

                var showGDPRBinding = lawSet.asGDPR.fold(false, ct => ct.canConsent);
                backing.privacySettings.gameObject.SetActive(showGDPRBinding);
                if (showGDPRBinding) {
                    backing.privacySettings.onClick.subscribe(backing.gameObject, _ => {
                        // Each click clones a fresh gate as a child of the screen's transform, so
                        // Unity destroys it along with the screen.
                        var instance = backing.gdprPrefab.prefab.clone(
                            parent: backing.transform
                        );

                        backAction = new Action(() => UnityEngine.Object.Destroy(instance.gameObject)).some();

                        // No analytics instance is passed to the gate. On completion the clone is
                        // destroyed and backAction is cleared, so a later back press falls through
                        // to the base handler.
                        GDPRConsent.startGDPRGate(instance, F.none<LORVARELAnalytics>()).onComplete(__ => {
                            UnityEngine.Object.Destroy(instance.gameObject);
                            backAction = Option<Action>.None;
                        });
                    });
                }
            }

            /// <summary>
            /// Returns true when back was consumed by closing an open gate; otherwise the base
            /// screen decides.
            /// </summary>
            public override bool handleBack()
            {
                Action action;
                if (backAction.valueOut(out action))
                {
                    action();
                    backAction = Option<Action>.None;
                    return true;
                }
                else
                {
                    return base.handleBack();
                }
            }

            public override UnityEngine.GameObject gameObject => backing.gameObject;
        }
    }
}
