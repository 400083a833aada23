using System.Windows.Controls;

namespace Wizard.Pages.Views
{
    /// <summary>
    /// The only page shown when the board revision is -1.
    /// </summary>
    public partial class Update : Page
    {
        public Update()
        {
            InitializeComponent();
        }
    }
}
