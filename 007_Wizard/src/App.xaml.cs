using System;
using System.Windows;

namespace Wizard
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application
  {
    /// <summary>
    /// What MainWindow takes at construction.
    /// </summary>
    public class StartupOptions
    {
      /// <summary>
      /// Acorn board revision: 3 or 4 keeps the DB25 navigation, -1 shows only the update page,
      /// anything else removes the DB25 navigation. On an Acorn, MainWindow replaces it with the
      /// revision the control reports.
      /// </summary>
      public int BoardRev { get; set; }
    }

    public string[] argv;
    public int argc;
    public static App app => (App)Current;

    /// <summary>
    /// The command line is read before MainWindow is built, because its constructor reads argv
    /// (for --gotomenu). There is no StartupUri: MainWindow takes the startup options.
    /// </summary>
    protected override void OnStartup(StartupEventArgs e)
    {
      base.OnStartup(e);

      // argv[0] is the program's own path, so the first real argument is argv[1].
      argv = Environment.GetCommandLineArgs();
      argc = argv.Length;

      var options = new StartupOptions();
      new MainWindow(options).Show();
    }
  }
}
