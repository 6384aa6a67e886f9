/*
 * Page transition choices, with None as the zero default.
 */
namespace Ixveno.Animations;

public enum PageAnimation
{
    None = 0,
    SlideInFromBottom = 1
}
