/*
 * Builds a loading spinner in code when the control loads. Twelve rounded white bars, each turned
 * a further 30 degrees, are added to SpinnerHost. Each bar fades from opaque to clear over 1.2
 * seconds, repeating forever.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace ElraRix
{
	/// <summary>
	/// Logique d'interaction pour LoadingScreenControl.xaml
	/// </summary>
	public partial class LoadingScreenControl : UserControl
	{
		public LoadingScreenControl()
		{
			InitializeComponent();
			this.Loaded += OnLoaded;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Create 12 streaks
			for (int i = 0; i < 12; i++)
			{
				var bar = new Rectangle
				{
					Width = 6,
					Height = 18,
					RadiusX = 3, RadiusY = 3,
					Fill = Brushes.White,
					HorizontalAlignment = HorizontalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Top,
					Margin = new Thickness(0, 4, 0, 0)
				};

				// Rotate around the center of the spinner (3,36)
				double angle = i * 30; // 360 / 12
				bar.RenderTransform = new RotateTransform(angle, 3, 36);

				// Fade pattern + keep timing
				var fade = new DoubleAnimation
				{
					From = 1.0,
					To = 0.0,
					Duration = new Duration(TimeSpan.FromSeconds(1.2)),
					RepeatBehavior = RepeatBehavior.Forever,
					BeginTime = TimeSpan.FromSeconds(-1.1 + i * 0.1) // staggered start
				};

				// BeginTime runs from -1.1 s for bar 0 to 0 s for bar 11, so each bar starts
				// already that far into its fade. Bar 0 is nearly clear and bar 11 fully opaque,
				// which reads as a tail travelling round the circle.
				bar.BeginAnimation(OpacityProperty, fade);
				SpinnerHost.Children.Add(bar);
			}
		}
	}
}
