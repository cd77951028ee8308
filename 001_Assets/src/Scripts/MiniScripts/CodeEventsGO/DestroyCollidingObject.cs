/*
 * Destroys whichever GameObject its event receives; Unity carries out the destruction after the
 * current frame's update.
 */
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.CodeEventsGO
{
    public class DestroyCollidingObject : CodeEventGameObject
    {
        public override void onEvent(GameObject go) => Destroy(go);
    }
}
