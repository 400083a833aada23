using System;
using System.IO;
using System.Xml.Linq;
using Wizard.Resources.Strings;
using Wizard.Utility;

namespace Wizard
{
  /// <summary>
  /// The wizard's own preferences, kept in wizard_settings.xml in the control's folder. A new
  /// instance reads what Save wrote; a missing file gives the defaults.
  /// </summary>
  internal class Settings
  {
    private const string SettingsFileName = "wizard_settings.xml";

    public Settings()
    {
      if (!File.Exists(SettingsFile)) return;
      try
      {
        var root = XElement.Load(SettingsFile);
        CustomPLC = (bool?)root.Element(nameof(CustomPLC)) ?? CustomPLC;
        CustomVCP = (bool?)root.Element(nameof(CustomVCP)) ?? CustomVCP;
        IgnoreLimitSwitchesDuringHoming = (bool?)root.Element(nameof(IgnoreLimitSwitchesDuringHoming)) ?? IgnoreLimitSwitchesDuringHoming;
        ForcePlcWrite = (bool?)root.Element(nameof(ForcePlcWrite)) ?? ForcePlcWrite;
        var homingFileType = (string)root.Element(nameof(HomingFileType));
        if (homingFileType != null)
        {
          HomingFileType = (HomeFileType)Enum.Parse(typeof(HomeFileType), homingFileType);
        }
      }
      catch (Exception ex)
      {
        const string message = "The wizard settings could not be read from " + SettingsFileName + "; defaults are used.";
        MainWindow.mainWindow.AddMessageToStartupErrorQueue(message);
        new WizardException(message, ex);
      }
    }

    /// <summary>
    /// The logic program is the user's own; the wizard does not write it.
    /// </summary>
    public bool CustomPLC { get; set; }

    /// <summary>
    /// The virtual control panel is the user's own; the wizard does not write it.
    /// </summary>
    public bool CustomVCP { get; set; }

    public HomeFileType HomingFileType { get; set; } = HomeFileType.Automatic;

    public bool IgnoreLimitSwitchesDuringHoming { get; set; }

    /// <summary>
    /// Writes the logic program on the next save even when it has not changed.
    /// </summary>
    public bool ForcePlcWrite { get; set; }

    private static string SettingsFile => Path.Combine(MainWindow.rootPath, SettingsFileName);

    /// <summary>
    /// Called from the saving worker thread too; a failed write sets MainWindow.SavingFailed.
    /// </summary>
    public void Save()
    {
      try
      {
        new XElement("Settings",
          new XElement(nameof(CustomPLC), CustomPLC),
          new XElement(nameof(CustomVCP), CustomVCP),
          new XElement(nameof(HomingFileType), HomingFileType),
          new XElement(nameof(IgnoreLimitSwitchesDuringHoming), IgnoreLimitSwitchesDuringHoming),
          new XElement(nameof(ForcePlcWrite), ForcePlcWrite)).Save(SettingsFile);
      }
      catch (Exception ex)
      {
        MainWindow.mainWindow.SavingFailed = true;
        new WizardException(Messages.FailedtoSave, ex);
      }
    }

    /// <summary>
    /// Lays the loaded window over the control's screen and locks the VCP menu when the panel is
    /// custom, as MainWindow does for the logic-program menus.
    /// </summary>
    public void Apply(MainWindow mainWindow)
    {
      mainWindow.MatchSizeToCNCSoftware();
      if (CustomVCP)
      {
        var label = mainWindow.GetLabelByName("LabelVCPConfig");
        if (label != null) label.IsEnabled = false;
      }
    }
  }
}
