using System.Xml.Serialization;

namespace Wizard.Plc
{
  /// <summary>
  /// What a definition's input stands for beyond its name. Only the axis switches carry more: their axis and
  /// the end of travel they sit at.
  /// </summary>
  public abstract class Function
  {
    /// <summary>
    /// A switch at one end of an axis. Direction uses the homing coding: 0 minus, 1 plus, 2 in place.
    /// </summary>
    public abstract class Boundary : Function
    {
      [XmlAttribute]
      public int Axis { get; set; }

      [XmlIgnore]
      public Direction Direction { get; set; }

      /// <summary>
      /// Direction as its number in the configuration file.
      /// </summary>
      [XmlAttribute("Direction")]
      public int DirectionCode
      {
        get { return (int)Direction; }
        set { Direction = (Direction)value; }
      }
    }

    /// <summary>
    /// A limit switch in one direction of an axis.
    /// </summary>
    public class Limit : Boundary
    {
    }

    /// <summary>
    /// One switch serving as the axis's limit and its home.
    /// </summary>
    public class HomeLimit : Boundary
    {
    }

    /// <summary>
    /// A home switch only.
    /// </summary>
    public class Home : Boundary
    {
    }
  }
}
