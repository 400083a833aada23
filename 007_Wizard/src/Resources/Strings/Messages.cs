/*
 * Holds the fixed texts of the wizard's message boxes and of the errors it records. MessageUtils
 * puts MessageboxTitle on every box it shows. Settings.Save passes FailedtoSave to
 * WizardException, whose constructor appends it, with the time and any inner exception, to
 * wizard_errors.log. The texts are grouped by where the wizard stands: start and connection,
 * saving, the logic program update and the axis homing page.
 */
namespace Wizard.Resources.Strings
{
  /// <summary>
  /// Message box texts, and the messages the wizard records with WizardException.
  /// </summary>
  public static class Messages
  {
    /// <summary>
    /// MessageUtils.Show passes this as the caption of every box, whatever icon and buttons the
    /// caller chooses.
    /// </summary>
    public const string MessageboxTitle = "Wizard";

    // Start and connection
    public const string WizardHasTimedOut =
      "The wizard has timed out waiting for the CNC software to connect.\n\nKeep waiting? (No closes the wizard.)";
    public const string CantConnect = "Could not read from the CNC software: the connection was lost.";
    public const string CantReconnect = "Could not read the board revision: the connection to the CNC software was lost.";
    /// <summary>
    /// The client lock is the file named by Files.ClientLock; while it is in the control's folder,
    /// Job.RunCommand refuses to run commands.
    /// </summary>
    public const string CantCreateClientLock = "Could not create or delete the client lock file.";

    // Save
    public const string AskSave = "Save the configuration to the CNC software?";
    public const string SaveComplete = "The configuration has been saved.";
    public const string SaveFailed = "The configuration could not be saved.";
    /// <summary>
    /// Settings.Save first sets MainWindow.SavingFailed, then records this text through
    /// WizardException when writing wizard_settings.xml throws.
    /// </summary>
    public const string FailedtoSave = "Saving the configuration to the CNC software failed.";
    public const string SaveSkinningDisconnected =
      "The configuration cannot be saved: the wizard is not connected to the CNC software.";
    public const string ProbeConfigError =
      "The probe input is normally closed, but no Probe Detected input is defined and probe protection based on " +
      "tool number is off. Define one of them before saving.";
    /// <summary>
    /// The OK and Cancel wording matches the OKCancel buttons that
    /// MessageUtils.ShowContinueWarningMessage shows.
    /// </summary>
    public const string TTConfigWarning =
      "The tool touch off input is normally closed, but no Tool Touch Off Detected input is defined, so a " +
      "disconnected device reads as tripped.\n\nPress OK to save anyway or Cancel to go back.";
    public const string ShutdownWarning =
      "The CNC software will now close so that the new logic program can be written.";
    public const string HickoryShutdownMessage =
      "The CNC software will now close so that the new logic program can be written to the Hickory and its " +
      "connected drives.";
    public const string AskForPowerCycle =
      "The new logic program has been written. Power cycle the control board, then press OK to start the CNC " +
      "software again, or Cancel to leave it closed.";

    // Logic program update
    public const string UpdateSuccess = "The logic program has been updated.";
    public const string PLCUpdateFailed = "The logic program could not be updated.";

    // Axis homing page
    public const string Axis4LabelN =
      "Axis 4 is now a software-paired slave axis, so its label has been set to N.";
    /// <summary>
    /// GeneralUtils.HasProLicense also returns true for every Ultimate licence, so one sentence
    /// covers both.
    /// </summary>
    public const string AxisPairingProLicense = "Software axis pairing requires a Pro or Ultimate license.";
    public const string SimpleHomeAutoSquaringWarning =
      "Auto squaring cannot be used with Simple Homing. Choose Automatic Homing or Create Your Own to use it.";
    public const string ClearPathHomeAutoSquaringWarning =
      "Auto squaring cannot be used with ClearPath or absolute encoder homing. Choose Automatic Homing or " +
      "Create Your Own to use it.";
    public const string FailedOpenPark = "The park macro (park.mac) could not be opened. Check that it is in the";
    public const string ParkNotOpening = "The park macro could not be opened.";
  }
}
