/*
 * On Awake, sets target's world position to value through the base class.
 */
namespace Assets.MiniScripts.TransformSetters
{
    public class SetPositionOnAwake : SetTransformOnAwakeBase
    {
        protected override void mutate() => target.position = value;
    }
}
