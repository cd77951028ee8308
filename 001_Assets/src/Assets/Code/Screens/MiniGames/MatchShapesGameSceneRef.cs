using System;
using com.beltelor.LORVARELLib.Data;

namespace Assets.Code.MiniGames {
[Serializable]
public class MatchShapesGameSceneRef : RuntimeSceneRefWithComponent<MatchShapesScreenBinding> { }
}
