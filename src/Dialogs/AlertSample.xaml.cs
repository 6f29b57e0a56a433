/*
 * Shows a simple alert window: the constructor builds the XAML-defined UI, and its close button
 * handler just closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using WpfAnimatedGif;


using static DalvoVel.ExceptionHelper;
using System.Security.Principal;
using System.Management;
using System.Windows.Media.Effects;

namespace DalvoVel.Dialogs
{
    /// <summary>
    /// Interaction logic for AlertSample.xaml
    /// </summary>
    public partial class AlertSample 
    {
       
        public AlertSample(string message, int i)
        {
            InitializeComponent();
        }
 
        private void CommonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
