using System.Data.SQLite;
using System.Windows;

namespace DalvoVel.Dialogs
{
    /// <summary>
    /// Interaction logic for Invisible.xaml
    /// </summary>
    public partial class Invisible : Window
    {
        /// <summary>
        /// Has no content or handlers beyond the empty grid from its XAML.
        /// </summary>
        public Invisible()
        {
            InitializeComponent();
        }

    }
}
