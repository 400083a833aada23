namespace Wizard.Resources.Strings
{
  /// <summary>
  /// Texts the wizard shows on its window and pages, and the names of the programs it starts.
  /// </summary>
  public static class PageText
  {
    /// <summary>The wizard's process name (its program file without ".exe").</summary>
    public const string WizardProcessName = "Wizard";

    // The control's programs in its folder, without ".exe".
    public const string MillProgramName = "cncm";
    public const string LatheProgramName = "cnct";
    public const string RouterProgramName = "cncr";
    public const string PlasmaProgramName = "cncp";

    // Window titles
    public const string MillTitle = "Mill Wizard";
    public const string LatheTitle = "Lathe Wizard";
    public const string RouterTitle = "Router Wizard";
    public const string PlasmaTitle = "Plasma Wizard";

    // Connection status
    public const string SkinningConnect = "Skinning Connection";
    public const string Connected = "Connected";
    public const string Disconnected = "Disconnected";

    // Axis homing page
    public const string IgnoreLimitSwitchNormal =
      "When checked, the limit switches are ignored while the machine homes.";
    public const string IgnoreLimitSwitchDisabled =
      "A home/limit input is defined, so the limit switches cannot be ignored during homing.";
    public const string CreateOwnMill = "Create Your Own (custom mill homing program)";
    public const string CreateOwnLathe = "Create Your Own (custom lathe homing program)";
  }
}
