/*
 * Keeps the tool tips of the Tool Touch Off page as constants, one for each control, named after
 * the page and the control. The Lathe entries cover the stylus sizes and the safety clearance; the
 * others cover the touch off input, its type, and the device height and reference.
 */
namespace Wizard.Resources.Strings
{
  /// <summary>
  /// Tool tips of the Tool Touch Off page.
  /// </summary>
  public static class ToolTips
  {
    public const string ToolTouchOff_TouchOffInputTextBoxToolTip =
      "The input the touch off device is wired to, as defined on the input definitions page. Without a tool " +
      "touch off input, the device shares the probe input.";
    /// <summary>
    /// An unchecked box means normally closed; Messages.TTConfigWarning covers that case when no
    /// Tool Touch Off Detected input is defined.
    /// </summary>
    public const string ToolTouchOff_ComboBoxInputTypeToolTip =
      "Checked: the touch off input is normally open. Unchecked: normally closed.";
    public const string ToolTouchOff_ComboBoxSubToolTouchDevToolTip =
      "Subtract the height of the touch off device from the measured tool length.";
    public const string ToolTouchOff_TextBoxTouchOffHeightToolTip = "The height of the touch off device.";
    public const string ToolTouchOff_ComboBoxToolTouchDevZRefToolTip =
      "Use the touch off device to set the Z reference.";
    public const string ToolTouchOff_LatheXStylusSizeTextBoxToolTip =
      "The size of the stylus along X.";
    public const string ToolTouchOff_LatheZStylusSizeTextBoxToolTip =
      "The size of the stylus along Z.";
    public const string ToolTouchOff_LatheTTSafetyClearanceTextBoxToolTip =
      "How far the tool stays clear of the stylus when it moves to and from the touch off.";
  }
}
