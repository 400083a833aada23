/*
 * Records the command line at startup into argv and argc; the static app property reaches this
 * instance by casting Application.Current.
 */
using System;
using System.Windows;

namespace VirtualControlPanel
{
    public partial class App : Application
    {
        public string[] argv;
        public int argc;
        public static App app => (App)Current;
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            argv = Environment.GetCommandLineArgs();
            argc = argv.Length;
        }
    }

}
