/*
 * Holds inspector-set data for a background: two lists of code events, one for when the play
 * screen is shown and one for when it is not, plus an optional static background object. All three
 * are exposed as read-only properties.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using static Assets.modules.code_events.Events.CodeEvent;

namespace Assets.Code.Screens.Bindings
{
    public class BackgroundBinding : MonoBehaviour
    {
        /// <summary>
        /// Both event arrays default to empty rather than null, so readers can loop over them
        /// without a null check.
        /// </summary>
        [UnityEngine.SerializeField] [NotNull] [CreateDerived] private CodeEvent[] _outOfPlayScreen = empty;
        [UnityEngine.SerializeField] [NotNull] [CreateDerived] private CodeEvent[] _onPlayScreen = empty;
        [SerializeField, Help(HelpType.Info, "If set, a single sprite is generated (from this gameobject) and put in the scene for optimization, after that the gameobject is disabled.")]
            private UnityOptionGameObject _staticBackground;

        public CodeEvent[] outOfPlayScreen { get { return _outOfPlayScreen; } }
        public CodeEvent[] onPlayScreen { get { return _onPlayScreen; } }
        public UnityOptionGameObject staticBackground { get { return _staticBackground; } }
    }
}
