using System.Windows.Controls;

namespace Wizard.Pages.Views
{
    /// <summary>
    /// Shown while the save runs; MainWindow moves progressBar as the steps finish.
    /// </summary>
    public partial class Saving : Page
    {
        public Saving()
        {
            InitializeComponent();
        }
    }
}
