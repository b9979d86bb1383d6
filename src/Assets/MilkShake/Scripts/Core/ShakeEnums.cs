/*
 * Two enums: four shake lifecycle states, and whether a shake is one-shot or sustained.
 */
namespace MilkShake
{
    public enum ShakeState
    {
        FadingIn,
        Sustained,
        FadingOut,
        Stopped
    }

    public enum ShakeType
    {
        OneShot,
        Sustained
    }
}
