/*
 * Writes the name of the GameObject its event receives to the Unity console, at message, warning
 * or error level as selected by logType.
 */
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.CodeEventsGO
{
    class LogCollidingObjectName : CodeEventGameObject
    {
        public enum LogType { Messege, Warning, Error }

        [SerializeField] LogType logType;

        public override void onEvent(GameObject go)
        {
            // A logType value outside the three declared cases logs nothing.
            switch (logType)
            {
                case LogType.Messege: Debug.Log(go.name); break;
                case LogType.Warning: Debug.LogWarning(go.name); break;
                case LogType.Error: Debug.LogError(go.name); break;
            }
        }
    }
}
