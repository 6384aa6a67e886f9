/*
 * Base class for the app's pages. When an animation is chosen, the page starts hidden, and once it
 * has loaded it plays that animation over SlideSeconds; the default is 0.3 seconds.
 */
using Ixveno.Animations;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Ixveno.Pages
{
	public class BasePage : Page
	{
		public PageAnimation PageLoadAnimation { get; set; }
		public float SlideSeconds { get; set; } = 0.3f;

		public BasePage()
		{
			// This runs before derived constructors and object initializers, so it tests the
			// property's default value, not one assigned later.
			if (PageLoadAnimation != PageAnimation.None)
			{
				this.Visibility = Visibility.Hidden;
			}

			this.Loaded += BasePage_Loaded;
		}

		private async void BasePage_Loaded(object sender, RoutedEventArgs e)
		{
			await this.AnimateIn();
		}

		public async Task AnimateIn() {
			if (PageLoadAnimation == PageAnimation.None)
			{
				return;
			}

			switch(PageLoadAnimation)
			{
				case PageAnimation.SlideInFromBottom:
					await PageAnimations.SlideInFromBottom(this, this.SlideSeconds);
					break;

				// Values with no case here play no animation.
				default:
					break;
			}
		}
	}
}
