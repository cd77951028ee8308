/*
 * Declares a serializable scene reference whose loaded scene exposes a MatchShapesScreenBinding
 * component.
 */
using System;
using com.beltelor.TLPLib.Data;

namespace Assets.Code.MiniGames {
[Serializable]
public class MatchShapesGameSceneRef : RuntimeSceneRefWithComponent<MatchShapesScreenBinding> { }
}
