/*
 * Names three transition kinds: fade, slide, and slide combined with fade.
 */
namespace Octane.Transitions {
    public enum TransitionType {
        Fade,
        Slide,
        SlideAndFade
    }
}
