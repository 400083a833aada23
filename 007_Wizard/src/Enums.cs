namespace Wizard
{
  /// <summary>
  /// Homing direction of an axis. The values index the direction boxes on the Axis Homing page
  /// and match the coding of Plc.Function.Boundary.Direction.
  /// </summary>
  public enum Direction
  {
    Minus = 0,
    Plus = 1,
    InPlace = 2
  }

  /// <summary>
  /// Polarity of a switch input.
  /// </summary>
  public enum InputType
  {
    NormallyOpen,
    NormallyClosed
  }

  /// <summary>
  /// The probe fitted to the machine. A KP3 also serves as the tool touch-off device.
  /// </summary>
  public enum ProbeType
  {
    KP3,
    Other
  }

  /// <summary>
  /// The kind of homing program written for the control.
  /// </summary>
  public enum HomeFileType
  {
    Automatic,
    Simple,
    Custom,
    ClearPathHardStop,
    AbsoluteEncoder,
    RefMark_HS
  }

  /// <summary>
  /// Which pin box of the paired-axes section an input belongs to.
  /// </summary>
  public enum AxesPairingType
  {
    Master,
    Slave,
    Hardware,
    NoSlave,
    NoMaster,
    BothNone
  }

  /// <summary>
  /// The pages the navigator can show. "--gotomenu NAME" and the navigation label "Label" + NAME
  /// select them by member name.
  /// </summary>
  public enum PageType
  {
    AxisHoming,
    ToolTouchOff
  }
}
