/*
 * Builds the main window, binds it to the shared UIController and shows a loading spinner, then
 * runs the preset and login-form steps on a background thread; the login form replaces the spinner
 * once ShowForm turns true.
 */
using System.Windows;
using System.Resources;
using System.Threading;
using System.Windows.Controls;

namespace ElraRix
{
    public partial class MainWindow : Window
    {
        public MainWindow() {
            InitializeComponent();
            // Captured here on the UI thread before the worker starts, so UIController holds the
            // UI context by the time the worker runs.
            UIController.SyncContext = SynchronizationContext.Current;
            UIController.Window = this;


            // Bind the window
            this.DataContext = UIController.Default;

            // The spinner shows until UIController raises ShowForm, then the sign-in form replaces it.
            ContentCtrl.Content = new LoadingScreenControl();
            UIController.Default.PropertyChanged += (sender, e) => {
                if (e.PropertyName == "ShowForm" && UIController.Default.ShowForm)
                    ContentCtrl.Content = new LoginFormControl();
            };

            Thread async = new Thread(() => {
                UIController.Default.presetData(UIController.Default.Platform, UIController.Default.Login);
                UIController.Default.gotoLoginForm();
            });
            async.Start();
        
        
        }
    }
}
