/*
 * Extends a Storyboard with a Margin animation that slides its target up into place and slows
 * toward the end.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Ixveno.Animations;

public static class StoryboardHelper
{
    public static void AddSlideFromBottom(this Storyboard storyboard, float seconds, double offset, float decelerationRatio = 0.9f)
    {
        // The start margin adds the offset at the top and subtracts it at the bottom, so the two
        // still sum to zero; offset 40 starts at (0,40,0,-40) and eases to zero.
        ThicknessAnimation animation = new()
        {
            Duration = TimeSpan.FromSeconds(seconds),
            From = new(0, offset, 0, -offset),
            To = new(0),

            DecelerationRatio = decelerationRatio
        };

        Storyboard.SetTargetProperty(animation, new PropertyPath("Margin"));

        storyboard.Children.Add(animation);
    }
}
