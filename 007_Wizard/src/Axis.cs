using System.Xml.Serialization;

namespace Wizard
{
  /// <summary>
  /// One of the control's six axes, as the wizard configures it.
  /// </summary>
  public class Axis
  {
    public Axis()
    {
    }

    public Axis(int axisNumber)
    {
      AxisNumber = axisNumber;
    }

    /// <summary>
    /// 1 for the first axis.
    /// </summary>
    public int AxisNumber { get; set; }

    public Direction HomingDirection { get; set; }

    public int HomePriority { get; set; }

    public bool AxisReversed { get; set; }

    /// <summary>
    /// The axis letter in the control. 'N' marks a software-paired slave.
    /// </summary>
    public char Label { get; set; }

    public bool HardwarePaired { get; set; }

    /// <summary>
    /// The master axis this axis follows, or null.
    /// </summary>
    [XmlIgnore]
    public Axis PairedWith { get; private set; }

    /// <summary>
    /// Home switch input per direction (index (int)Direction.Minus or Plus), 0 for none. Filled
    /// from the control and from the logic-program definitions.
    /// </summary>
    [XmlIgnore]
    public int[] HomeInputs { get; } = new int[2];

    /// <summary>
    /// Limit switch input per direction, as HomeInputs.
    /// </summary>
    [XmlIgnore]
    public int[] LimitInputs { get; } = new int[2];

    public void PairWithAxis(Axis master)
    {
      PairedWith = master;
    }
  }
}
