using MivoLor;
using System.Windows;

namespace MivoLorUserControlsExample
{
    /// <summary>
    /// Shows the five user controls, all reading the control through one pipe.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            var pipe = new CNCPipe();
            activeGCodes.Pipe = pipe;
            droDisplay.Pipe = pipe;
            gCodeDisplay.Pipe = pipe;
            messageWindow.Pipe = pipe;
            statusWindow.Pipe = pipe;
        }
    }
}
