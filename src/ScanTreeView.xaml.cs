using System.Windows;
using System.Windows.Controls;

namespace DalvoVel
{
    /// <summary>
    /// Left pane of the results page: the drive row with its check box and file count, the quick
    /// scan tree and the deep scan tree, each with its in-progress, completed and aborted icons.
    /// </summary>
    public partial class ScanTreeView : UserControl
    {
        public ScanTreeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A click on the drive check box sets both tree roots to its new state.
        /// </summary>
        private void DriveCheckBox_Click(object sender, RoutedEventArgs e)
        {
            Global.TreePagexaml.DriveCheckBox(DriveCheckBox.IsChecked);
        }
    }
}
