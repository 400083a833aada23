using System.Windows;

namespace Wizard.Dialogs
{
    /// <summary>
    /// Asks whether to update an outdated logic-program configuration. Closing it any other way
    /// leaves both answers false.
    /// </summary>
    public partial class PlcConfigUpdate : Window
    {
        public PlcConfigUpdate()
        {
            InitializeComponent();
        }

        public bool IsUpdating { get; private set; }

        /// <summary>
        /// The user restored a logic program of their own.
        /// </summary>
        public bool IsCustom { get; private set; }

        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            IsUpdating = true;
            Close();
        }

        private void CustomButton_Click(object sender, RoutedEventArgs e)
        {
            IsCustom = true;
            Close();
        }
    }
}
