/*
 * Login form code-behind that works through UIController.Default. On load it copies any stored
 * password into the password box, focuses the first empty field among platform, login and password
 * (or else the submit button), and registers a key handler. The submit button and the Return key
 * both copy the typed password back before calling DoConnect(true).
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElraRix
{
	/// <summary>
	/// Logique d'interaction pour LoginFormControl.xaml
	/// </summary>
	public partial class LoginFormControl : UserControl
	{
		public LoginFormControl()
		{
			InitializeComponent();
			this.Loaded += new System.Windows.RoutedEventHandler(OnLoad);
		}

		void OnLoad(object sender, RoutedEventArgs e)
		{
			if (!String.IsNullOrWhiteSpace(UIController.Default.Password))
			{
				PasswordControl.Password = UIController.Default.Password;
			}
			if (FPlatform.Text == "")
			{
				FPlatform.Focus();
			}
			else if (FLogin.Text == "")
			{
				FLogin.Focus();
			}
			else if (PasswordControl.Password == "")
			{
				PasswordControl.Focus();
			}
			else
			{
				SubmitBtn.Focus();
			}
			// The handler is attached to this control. Return is ignored while Connecting is true,
			// so a second press does not start another connection.
			System.Windows.Input.Keyboard.AddKeyDownHandler(this, KbdHandler);
		}
		~LoginFormControl()
		{
			System.Windows.Input.Keyboard.RemoveKeyDownHandler(this, KbdHandler);
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			UIController.Default.Password = PasswordControl.Password;
			UIController.Default.DoConnect(true);
		}

		private void Label_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Only single clicks act, so the second click of a double click does not toggle the
			// box back. A target whose exact type is CheckBox is toggled, and a null state stays
			// null because negating a null bool? gives null. Any other target takes focus.
			if (e.ClickCount == 1)
			{
				System.Windows.Controls.Label l = (System.Windows.Controls.Label)sender;
				if (l.Target.GetType() == typeof(System.Windows.Controls.CheckBox))
				{
					((System.Windows.Controls.CheckBox)l.Target).IsChecked = !((System.Windows.Controls.CheckBox)l.Target).IsChecked;
				}
				else
				{
					l.Target.Focus();
				}
			}
		}

		private void KbdHandler(object sender, System.Windows.Input.KeyEventArgs args)
		{
			if (args.Key == System.Windows.Input.Key.Return && !UIController.Default.Connecting)
			{
				UIController.Default.Password = PasswordControl.Password;
				UIController.Default.DoConnect(true);
			}
		}

	}
}
