/*
 * Empty abstract base that gives screen components Unity's UIBehaviour lifecycle.
 */
using UnityEngine.EventSystems;

namespace Assets.Code.Screens
{
    public abstract class ScreenBehaviour : UIBehaviour
    {
    }
}
