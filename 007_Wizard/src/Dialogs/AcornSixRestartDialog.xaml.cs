using System.Windows;

namespace Wizard.Dialogs
{
    /// <summary>
    /// Shown after the control has been told to exit: the named hardware must be power cycled
    /// before the control is started again. Result is true when the user asks for the restart.
    /// </summary>
    public partial class AcornSixRestartDialog : Window
    {
        public AcornSixRestartDialog(string name)
        {
            InitializeComponent();
            MessageText.Text = "The settings have been saved. Power cycle the " + name
                + ", wait until it has started up, then press Restart Control to start the control software again.";
        }

        public bool Result { get; private set; }

        public void SetStartingPosition(double x, double y)
        {
            Left = x;
            Top = y;
        }

        private void RestartButton_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            Close();
        }
    }
}
