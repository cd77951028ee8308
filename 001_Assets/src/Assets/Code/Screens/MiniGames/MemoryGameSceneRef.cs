/*
 * Declares a serializable scene reference whose loaded scene exposes a MemoryScreenBinding
 * component.
 */
using System;
using com.beltelor.TLPLib.Data;

namespace Assets.Code.MiniGames {
[Serializable]
public class MemoryGameSceneRef : RuntimeSceneRefWithComponent<MemoryScreenBinding> { }
}
