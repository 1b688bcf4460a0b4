/*
 * A WPF Button whose background follows the pointer. On Loaded it derives a hover shade 15% of the
 * way toward white and a pressed shade 30% toward black from BaseBackground. The mouse overrides
 * then swap Background among the three brushes. Disabling the button halves its opacity. The hover
 * and pressed brushes are created once in the constructor and recolored in place, so only
 * buildColors changes their colors.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace ElraRix
{
	public class FancyButton : Button
	{
		static FancyButton()
		{
			// Makes WPF look up the default style keyed by this type, which the ThemeInfo
			// attribute places in this assembly's generic resources.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FancyButton), new FrameworkPropertyMetadata(typeof(FancyButton)));

		}

		public static readonly DependencyProperty BaseBackgroundProperty = DependencyProperty.Register("BaseBackground", typeof(SolidColorBrush), typeof(FancyButton), new PropertyMetadata(null));

		protected Color BaseColor{ get; set; }
		public SolidColorBrush BaseBackground { get { return (SolidColorBrush)GetValue(BaseBackgroundProperty); } set { SetValue(BaseBackgroundProperty, value); } }

		protected SolidColorBrush HoverBackground { get; set; }

		protected SolidColorBrush ActiveBackground { get; set; }

		public FancyButton()
		{
			BaseBackground = new SolidColorBrush();
			HoverBackground = new SolidColorBrush();
			ActiveBackground = new SolidColorBrush();
			IsEnabledChanged += new DependencyPropertyChangedEventHandler(OnIsEnabledChanged);
			Loaded += new RoutedEventHandler(OnLoaded);
		}

		private void buildColors()
		{
			// Each channel moves toward a target: hover adds 15% of the gap to 255, and pressed
			// removes 30% of the value. Alpha is kept and the byte cast truncates. A base of (100,
			// 50, 200) gives hover (123, 80, 208) and pressed (70, 35, 140).
			BaseColor = BaseBackground.Color;
			float coef = 0.15f;
			float R = (255 - BaseColor.R) * coef + BaseColor.R;
			float G = (255 - BaseColor.G) * coef + BaseColor.G;
			float B = (255 - BaseColor.B) * coef + BaseColor.B;
			System.Windows.Media.Color HoverColor = System.Windows.Media.Color.FromArgb(BaseColor.A, (byte)R, (byte)G, (byte)B);
			coef = 0.3f;
			R = (0 - BaseColor.R) * coef + BaseColor.R;
			G = (0 - BaseColor.G) * coef + BaseColor.G;
			B = (0 - BaseColor.B) * coef + BaseColor.B;
			System.Windows.Media.Color ActiveColor = System.Windows.Media.Color.FromArgb(BaseColor.A, (byte)R, (byte)G, (byte)B);

			this.Background = BaseBackground;
			HoverBackground.Color = HoverColor;
			ActiveBackground.Color = ActiveColor;
			this.OnPropertyChanged(new DependencyPropertyChangedEventArgs(Button.BackgroundProperty, this.Background, this.Background));

		}

		protected void OnLoaded(object sender, EventArgs e) 
		{
			// Runs at Loaded so a BaseBackground set in XAML or a style is already in place; a
			// null value falls back to opaque black. The shades are computed only here, so a later
			// BaseBackground change does not reach the hover and pressed brushes until Loaded
			// fires again.
			if (BaseBackground is null)
			{
				BaseBackground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
			}
			buildColors();
		}

		protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
		{
			this.Background = HoverBackground;
			this.OnPropertyChanged(new DependencyPropertyChangedEventArgs(Button.BackgroundProperty, BaseBackground, this.Background));
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
		{
			this.Background = BaseBackground;
			this.OnPropertyChanged(new DependencyPropertyChangedEventArgs(Button.BackgroundProperty, HoverBackground, this.Background));
			base.OnMouseLeave(e);	
		}

		protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
		{
			this.Background = ActiveBackground;
			this.OnPropertyChanged(new DependencyPropertyChangedEventArgs(Button.BackgroundProperty, HoverBackground, this.Background));
			base.OnMouseLeftButtonDown(e);
		}

		protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
		{
			// Releasing returns to the hover shade only while the pointer is still over the
			// button; otherwise it returns to the base brush.
			if (this.IsMouseOver)
			{
				this.Background = HoverBackground;
			}
			else
			{
				this.Background = BaseBackground;
			}
			this.OnPropertyChanged(new DependencyPropertyChangedEventArgs(Button.BackgroundProperty, ActiveBackground, this.Background));
			base.OnMouseLeftButtonUp(e);
		}

		protected void OnIsEnabledChanged(object source, DependencyPropertyChangedEventArgs args)
		{
			// Enabled gives full opacity, disabled gives half.
			if ((Boolean)args.NewValue)
			{
				this.Opacity = 1;
			}
			else
			{
				this.Opacity = 0.5;
			}
			this.OnPropertyChanged(new DependencyPropertyChangedEventArgs(Button.OpacityProperty, null, Opacity));
		}
	}
}
