/*
 * On Awake, sets target's local position to value through the base class.
 */
namespace Assets.MiniScripts.TransformSetters
{
    public class SetLocalPositionOnAwake : SetTransformOnAwakeBase
    {
        protected override void mutate() => target.localPosition = value;
    }
}
