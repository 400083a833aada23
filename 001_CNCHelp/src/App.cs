/*
 * Stores the command line at startup so other code can read it through the static accessor.
 */
using System;
using System.Windows;

namespace CNCHelp
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public string[] argv;
        public int argc;

        public static App app { get { return (App)Current; } }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // GetCommandLineArgs puts the executable path first, so real arguments start at index
            // 1.
            argv = System.Environment.GetCommandLineArgs();
            argc = argv.Length;
        }
    }
}
