using System;
using System.Windows;

namespace DalvoVel
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The splash screen's constructor reads the file-type lists and builds the settings
        /// window; the main window is shown once the advanced filter and the drive list exist.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            AppDomain.CurrentDomain.UnhandledException += ExceptionHandling.CurrentDomain_UnhandledException;
            SplashScreen splash = new SplashScreen();
            splash.Show();
            Global.advancefiltertab = new AdvancedFilter();
            MainWindow = new DalvoVel.MainWindow();
            splash.Close();
            MainWindow.Show();
        }
    }
}
