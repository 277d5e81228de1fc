/*
 * Starts the WPF application: Main creates the App, sets Window1.xaml as the startup window, and
 * runs the message loop on an STA thread.
 */
using System;
using System.Windows;

namespace MaintenanceSoft
{
	/// <summary>
    /// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent() {
        
            this.StartupUri = new System.Uri("Window1.xaml", System.UriKind.Relative);
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.STAThreadAttribute()]
        public static void Main() {
            App app = new App();
            // This must run before Run so that StartupUri is set and the first window opens.
            app.InitializeComponent();
            app.Run();
        }
    }
}
