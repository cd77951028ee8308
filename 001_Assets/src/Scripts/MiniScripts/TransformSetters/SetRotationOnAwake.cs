/*
 * On Awake, sets target's local Euler angles, in degrees, to value.
 */
namespace Assets.MiniScripts.TransformSetters
{
    public class SetRotationOnAwake: SetTransformOnAwakeBase
    {
        protected override void mutate() => target.localEulerAngles = value;
    }
}
