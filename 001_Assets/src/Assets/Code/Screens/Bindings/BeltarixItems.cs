/*
 * Spawns an optional cross-promo bubble and an offerwall button under a given parent and wires
 * their clicks to the Beltarix API. The current bubble is kept in a field, so showBubble can
 * replace it and hideBubble can destroy it. The offerwall button lives in a nested holder that
 * creates it hidden; only enableButtonIfOfferwallAvailable can make it visible.
 */
using System;
using Code.Blocks;
using com.beltelor.LORVARELGame.beltarix;
using com.beltelor.TLPLib.Components.dispose;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Extensions;
using UnityEngine;
using JetBrains.Annotations;

namespace Assets.Code.Screens.Bindings {
    [Serializable]
    public class BeltarixItems {
        [SerializeField, NotNull] private FloatingBubble _bubblePrefab;
        [SerializeField, NotNull] private GameObject _offerwallPrefab;
        FloatingBubble bubble;

        public void showBubble(IBeltarixApi beltarixApi, Transform parent) {
            // Any earlier bubble is destroyed first, so calling this repeatedly leaves at most one
            // bubble under the parent.
            hideBubble();
            if (beltarixApi.isCrossPromoAvailable()) {
                bubble = UnityEngine.Object.Instantiate(_bubblePrefab, parent);
                // The click subscription is tied to the bubble's own game object, so it ends when
                // the bubble is destroyed; a click removes the bubble before opening the promo.
                bubble.uiClick().subscribe(bubble.gameObject.asDisposableTracker(), _ => {
                    hideBubble();
                    beltarixApi.showCrossPromo();
                });
            }
        }

        public void hideBubble() {
            if(bubble) UnityEngine.Object.Destroy(bubble.gameObject);
        }

        public class OfferwallInit {
            readonly IBeltarixApi beltarixApi;
            readonly GameObject instance;

            public OfferwallInit(
                BeltarixItems backing, IBeltarixApi beltarixApi,
                Transform parent, Act<BeltarixApi.FyberResult> offerwallResult
            ) {
                this.beltarixApi = beltarixApi;
                instance = UnityEngine.Object.Instantiate(backing._offerwallPrefab, parent);
                instance.uiClick().subscribe(instance.gameObject.asDisposableTracker(), _ => {
                    beltarixApi.showOfferWall().onComplete(offerwallResult);
                });
                // The button starts inactive and stays hidden until availability is checked.
                instance.SetActive(false);
            }

            public void enableButtonIfOfferwallAvailable() => instance.SetActive(beltarixApi.isOfferwallAvailable());
        }
    }
}
