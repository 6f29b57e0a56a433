/*
 * A dialog that tries to come to the foreground as soon as it is built and closes itself when its
 * OK button is clicked.
 */
using System.Data.SQLite;
using System.Windows;

namespace DalvoVel.Dialogs
{
    /// <summary>
    /// Interaction logic for DeepScanCompleted.xaml
    /// </summary>
    public partial class DeepScanCompleted : Window
    {

        public DeepScanCompleted()
        {
            InitializeComponent();
            Activate();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
