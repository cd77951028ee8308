/*
 * On Awake, sets target's local scale to value through the base class.
 */
namespace Assets.MiniScripts.TransformSetters
{
    public class SetScaleOnAwake : SetTransformOnAwakeBase
    {
        protected override void mutate() => target.localScale = value;
    }
}
