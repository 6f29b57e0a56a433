/*
 * A confirmation window for stopping a scan. Stop sets the static Global.bAbortScan to true and
 * Cancel sets it to false; both then close the window, and no DialogResult is set.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalvoVel.Dialogs
{
    /// <summary>
    /// Interaction logic for AbortScan.xaml
    /// </summary>
    public partial class AbortScan : Window
    {
        public AbortScan()
        {
            InitializeComponent();
        }

        private void AbortScan_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Global.bAbortScan = false;
            Close();
        }

        private void AbortScan_Stop_Click(object sender, RoutedEventArgs e)
        {
            Global.bAbortScan = true;
            Close();
        }
    }
}
