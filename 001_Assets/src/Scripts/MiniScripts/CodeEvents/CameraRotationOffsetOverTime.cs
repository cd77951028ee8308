/*
 * When the code event fires, passes the configured rotation, duration and ease to
 * setRotationOffset on every element enumerated from PlayScreen.instance.
 */
using Assets.Code.Screens;
using Assets.modules.code_events.Events;
using DG.Tweening;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    [AddComponentMenu("")]
    class CameraRotationOffsetOverTime : CodeEvent
    {
        [SerializeField] Vector3 rotation;
        [SerializeField] float duration = 1f;
        [SerializeField] Ease easeType = Ease.Linear;

        public override void onEvent()
        {
            foreach (var pl in PlayScreen.instance)
            {
                pl.setRotationOffset(rotation, duration, easeType);
            }
        }
    }
}
