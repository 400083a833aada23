using System;
using System.Collections.Generic;
using System.IO;
using Wizard.Resources.Strings;
using Wizard.Utility;

namespace Wizard.Plc
{
  /// <summary>
  /// Reads the control's logic-program configuration from its folder and writes it back after the control has
  /// been told to exit. Without a file there the shipped configuration is taken and written with the first save.
  /// </summary>
  public class Manager
  {
    /// <summary>
    /// The configuration in the control's folder, which its logic program reads.
    /// </summary>
    private const string ControlFileName = "plc_configuration.xml";

    /// <summary>
    /// The current configuration, shipped beside the program in Plc\.
    /// </summary>
    private const string ShippedFileName = "DefaultConfiguration.xml";

    private readonly string controlFile;

    public Manager()
    {
      controlFile = Path.Combine(MainWindow.rootPath, ControlFileName);
      try
      {
        Configuration = Configuration.Load(controlFile, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plc", ShippedFileName));
        MainWindow.mainWindow.UpdateNeeded = Configuration.controlDate < Configuration.shippedDate;
      }
      catch (Exception exception)
      {
        // Configuration stays null and the save is refused; the message shows once the window has loaded.
        const string message = "The logic program's configuration could not be read: ";
        HasErrors = true;
        MainWindow.mainWindow.AddMessageToStartupErrorQueue(message + exception.Message);
        new WizardException(message + exception.Message, exception);
      }
      Definitions = new Definitions(Configuration == null ? new List<Definition>() : Configuration.Items);
    }

    public Definitions Definitions { get; }

    /// <summary>
    /// Null when no configuration could be read.
    /// </summary>
    public Configuration Configuration { get; }

    /// <summary>
    /// True when the configuration could not be read.
    /// </summary>
    public bool HasErrors { get; }

    /// <summary>
    /// Writes the configuration into the control's folder. Called after the control has been told to exit.
    /// </summary>
    public void Save()
    {
      if (Configuration == null)
        return;
      try
      {
        Configuration.Write(controlFile);
      }
      catch (Exception exception)
      {
        MessageUtils.ShowErrorMessage(Messages.SaveFailed);
        new WizardException(Messages.FailedtoSave, exception);
      }
    }
  }
}
