/*
 * Slides a page up from below its window into view, returning a task that completes once the given
 * number of seconds has elapsed.
 */
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Ixveno.Animations;

public static class PageAnimations
{
    // -------- PUBLIC API --------
    public static async Task SlideInFromBottom(this Page page, float seconds)
    {
        var sb = new Storyboard();
        // The window height is passed as the slide distance.
        StoryboardHelper.AddSlideFromBottom(sb, seconds, page.WindowHeight, 0.9f);
        await AnimatePage(page, seconds, sb);
    }
    
    // -------- PRIVATE --------
    private static async Task AnimatePage(Page page, float seconds, Storyboard sb)
    {
        sb.Begin(page);
            
        page.Visibility = System.Windows.Visibility.Visible;
        // Completion is timed by a delay: 0.75 seconds truncates to 750 milliseconds.
        await System.Threading.Tasks.Task.Delay((int)(seconds * 1000f));
    }
}
