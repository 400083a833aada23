using System.IO;
using VirtualControlPanel;

namespace Wizard.Vcp
{
  /// <summary>
  /// The virtual control panel's configuration, read and written through the panel's own options file, which
  /// names the skin the panel loads.
  /// </summary>
  public static class Vcp
  {
    /// <summary>
    /// Options leaves the program when its file is missing, so it is opened only when the file is there.
    /// </summary>
    private const string OptionsFile = @"resources\vcp\options.xml";

    private static Options options;

    /// <summary>
    /// Reads the panel's options. A custom logic program or a custom panel keeps the panel as the user made it.
    /// </summary>
    public static void Load()
    {
      MainWindow.data.VCPConfig.CustomVCP = MainWindow.wizardSettings.CustomVCP || MainWindow.wizardSettings.CustomPLC;
      options = File.Exists(OptionsFile) ? new Options(MachineType(), false) : null;
    }

    /// <summary>
    /// Points the panel at the stock skin of this machine type. Runs on the saving worker thread.
    /// </summary>
    public static void Save()
    {
      if (options == null)
        return;
      // Without a skin option, Options answers the stock skin of the machine type it was made for.
      options.OptionCollection.Remove(Options.Option.Skin);
      options.OptionCollection[Options.Option.Skin] = new Options.VcpOption(Options.Option.Skin, options.SkinFile);
      options.Save();
    }

    /// <summary>
    /// The machine type as Options numbers it: 0 mill, 1 lathe, 2 router, 3 plasma.
    /// </summary>
    private static double MachineType()
    {
      var mainWindow = MainWindow.mainWindow;
      return mainWindow.IsLathe ? 1 : mainWindow.IsRouter ? 2 : mainWindow.IsPlasma ? 3 : 0;
    }
  }
}
