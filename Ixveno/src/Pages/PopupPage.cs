/*
 * Sets PageLoadAnimation to SlideInFromBottom before any derived constructor body runs, so every
 * popup page starts with it.
 */
using Ixveno.Animations;

namespace Ixveno.Pages
{
    public class PopupPage : BasePage
    {
        public PopupPage()
        {
           PageLoadAnimation = PageAnimation.SlideInFromBottom;
        }
    }
}
