/*
 * Names the fade states a screen moves through while shown, covered or removed.
 */
namespace Tools.Screens
{
    public enum FadeEffect
    {
        Invisible,
        FadeIn,
        Visible,
        Covering,
        Covered,
        FadeOut,
        Leaving
    }
}
